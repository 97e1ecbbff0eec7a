/*
 * Runs the boss's final breakup, the dark overlay drawn while the player is inside it, and the
 * rules for which hits land on it. ShrapnelExplode sets the broken and invincible flags that
 * Damage checks first, clears enemy shots, and scatters rock chunks, particles, sounds and
 * shrapnel sprites. DrawCutscene closes four black bands toward the inside rectangle as
 * insidepercent grows. Damage passes each hit through a chain of early Miss returns and then sends
 * it by hitbox: hitbox 0 goes to the body, which only takes damage while the spark is down, and
 * other hitboxes drain sparkhitpoints while the spark is up.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using static kitty.Items;

namespace kitty {
    public partial class Main:Microsoft.Xna.Framework.Game {
        public partial class GigaDengrahx:Enemy {
            public void ShrapnelExplode() {
                // Once broken is set, Damage returns Miss at its first check, so no hit can land
                // during or after the breakup.
                broken = true;
                invincible = true;

                // Clears all enemy shots still in flight so that none outlive the boss.
                enemyshots.Clear();

                // Both spawn offset (u * 400) and velocity (u * 10) scale with the same random
                // vector, so chunks that start farther out also fly faster. The small positive y
                // acceleration pulls them down, and each chunk goes into playershots, not the
                // enemy list.
                for (int i = 0; i < 200; i++) {
                    Vector2 u = AngleToVector(RandAngle()) * RandUnit();
                    RockChunkP r = new RockChunkP(
                        position + new Vector2(-10, -100) + u * 400,
                        u * 10,
                        new Vector2(0, 0.05f),
                        (float)rand.NextDouble() * 20 + 0,
                        new int[] { },
                        rand.Next(0, 2) == 0
                    );
                    // rand.Next excludes its upper bound, so the timer falls between 1200 and
                    // 2399, written as seconds times 60.
                    r.timer = rand.Next(20 * 60, 40 * 60);
                    playershots.Add(r);
                }
                ScreenFlash(1, 100);

                // Ten soft fire puffs at 0.2 alpha start within 100 units of the blast centre.
                // Each one's scale grows by 10/60 per frame.
                for (int i = 0; i < 10; i++) {
                    ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                    Vector2 u = AngleToVector(RandAngle()) * RandUnit();
                    p.position = position + new Vector2(-10, -100) + u * 100;
                    p.speed = u * 3;
                    p.scale = Vector2.One * 20;
                    p.scaleadd = Vector2.One * 10 / 60;
                    p.deletetime = 1;
                    p.color = new Color(1f, 1f, 1f, 0.2f);
                    p.deletespeed = 1f / rand.Next(120, 300);
                }

                // The same explosion sounds are layered at different third arguments from -1 to 1,
                // which makes one thick blast.
                Sound.Play("bossexplode", 1, -1);
                Sound.Play("bossexplode", 1, 0);
                Sound.Play("bossexplode", 1, -0.5f);
                Sound.Play("bossexplode", 1, 1);
                Sound.Play("crash", 1, -1);
                Sound.Play("enemyexplode", 1, -1);
                Sound.Play("explode2", 1, -1);
                Sound.Play("explode2", 1, 1);
                Sound.Play("nuke4", 1, -1);

                // The first four pieces use two source rectangles twice each, with different start
                // offsets, launch velocities and spin rates. The last argument is false for all of
                // them.
                new GigaDengrahxShrapnel(tex[4], position + new Vector2(100, -100), new Vector2(10, -5), 0, -0.015f, new Rectangle(0, 161, 217, 164), new Vector2(108, 70), 160, 120, false);
                new GigaDengrahxShrapnel(tex[4], position + new Vector2(-100, 100), new Vector2(-2, -15), 0, 0.005f, new Rectangle(0, 161, 217, 164), new Vector2(108, 70), 160, 120, false);
                new GigaDengrahxShrapnel(tex[4], position + new Vector2(100, 100), new Vector2(-3, -8), 0, 0.015f, new Rectangle(248, 139, 214, 188), new Vector2(107, 94), 190, 167, false);
                new GigaDengrahxShrapnel(tex[4], position + new Vector2(-100, -100), new Vector2(4, -10), 0, -0.005f, new Rectangle(248, 139, 214, 188), new Vector2(107, 94), 190, 167, false);
                new GigaDengrahxShrapnel(tex[4], position + new Vector2(100, 200), new Vector2(0, -1), 0, 0, new Rectangle(14, 332, 414, 174), new Vector2(207, 87), 100, 129, false);

                // Both head pieces start from the same point, the default head position moved 200
                // units right, and only these two pass true as the last argument.
                Vector2 head = position+defaultheadpos+new Vector2(200,0);
                new GigaDengrahxShrapnel(tex[4], head, new Vector2(0, -8), 0, -0.015f, new Rectangle(214, 0, 179, 136), new Vector2(89, 68), 120, 120, true);
                new GigaDengrahxShrapnel(tex[4], head, new Vector2(2, -5), 0, -0.015f, new Rectangle(0, 0, 209, 152), new Vector2(104, 76), 120, 120, true);
                // A controlled boss drops a SavantHat near its head. Otherwise a fifth piece is
                // cut from the texture region at (400, 0) and launched from 400 units above.
                if (IsControlled()) {
                    new SavantHat(position+defaultheadpos + new Vector2(-50, 0), new Vector2(1, -12), 0, 2, 1, 0);
                } else {
                    new GigaDengrahxShrapnel(tex[4], position + new Vector2(100, -400), new Vector2(1, -15), 0, 0.05f, new Rectangle(400, 0, 112, 131), new Vector2(62, 61), 80, 80, false);
                }
            }

            public override void DrawCutscene(SpriteBatch spriteBatch, GraphicsDevice device, Texture2D[] texture, RenderTarget2D maintarget, RenderTarget2D temptarget) {
                // Nothing is drawn until insidepercent is above zero. Alpha is insidepercent *
                // 1.2, so the bands are fully opaque from about 0.83.
                if (insidepercent > 0) {
                    Color black = new Color(0, 0, 0, insidepercent*1.2f);
                    int blackamt = 800;
                    // sidew is the width of each band, clamped to 800. For example, insidepercent
                    // 0.5 gives 550, and 0.857 or more gives 800.
                    int sidew = (int)(insidepercent * 700) + 200;
                    if (sidew > blackamt) sidew = blackamt;
                    // Moves the inside rectangle's centre into screen space. Only y subtracts a
                    // camera offset, and both axes are scaled by camerazoom.
                    int rectx = (int)(GetInsideRect().Center.X * camerazoom);
                    int recty = (int)((GetInsideRect().Center.Y - cameray) * camerazoom);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    // The left band ends at rectx - 800 + sidew and the right band starts at rectx
                    // + 800 - sidew. At sidew 550 this leaves a 500-pixel window around the
                    // centre, and at 800 the two bands meet. The top and bottom bands work the
                    // same way.
                    spriteBatch.Draw(whitepixel, new Rectangle(rectx-blackamt, 0, sidew, screenheight), black);
                    spriteBatch.Draw(whitepixel, new Rectangle(0, recty-blackamt, screenwidth, sidew), black);
                    spriteBatch.Draw(whitepixel, new Rectangle(rectx + blackamt - sidew, 0, blackamt, screenheight), black);
                    spriteBatch.Draw(whitepixel, new Rectangle(0, recty + blackamt - sidew, screenwidth, blackamt), black);
                    spriteBatch.End();
                }
            }

            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid) {
                // A hit misses while the explosion timer runs, after the breakup, and after the
                // face has been broken in the cutscene.
                if (explodetimer > 0 || broken) return DamageRet.Miss;
                if (faceBroken) return DamageRet.Miss;

                if (action == Action.SuperLaser) return DamageRet.Miss;

                // A controlled boss can only be hurt by kicks.
                if (IsControlled() && CheckCollisionInfo("kick") == 0) return DamageRet.Miss;

                if (shottype.Length > 0 && shottype[0] == 10) damage /= 2;
                // While FortressVirs is controlled, damage is cut with integer division. For
                // example, 24 damage with version 1 and the spark up on hitbox 0 becomes 16, then
                // 4, then 1.
                if (player.enemycontrolling != null && player.enemycontrolling is FortressVirs) {
                    if (version > 0) damage = (int)(damage / 1.5f);
                    if (sparkactive && hitboxid != 1) {
                        damage /= 4;
                    }
                    damage /= 4;
                }
                // Any stomp contact misses before any other branch runs.
                if (CheckCollisionInfo("stomp") >= 1) return DamageRet.Miss;
                if (isInside) {
                    // Inside the boss, only the glass can be hit, and once it is broken every
                    // inside hit misses.
                    if (glassbroken == false) {
                        if (shotid >= 0) {
                            hitby.Add(shotid);
                            hittime.Add(0);
                        }
                        // && binds tighter than ||, so the glass breaks on a kick without a stomp,
                        // or on any hit while the player controls any enemy.
                        if (CheckCollisionInfo("kick") >= 1 && CheckCollisionInfo("stomp") == 0 || player.enemycontrolling != null) {
                            FreezeForFrames(5);
                            BigExplosion(hitposition, 20, 0, 0.3f, Color.White);
                            glassbroken = true;

                            Sound.Play("shing", 1, 1);
                            Sound.Play("shing", 1, 0.62f);
                            Sound.Play("glass2", 0.7f, 0.9f);
                            Sound.Play("sparkle", 1, 1);
                            Sound.Play("sparkle", 1, 0.9f);
                            Sound.Play("konthetlaser", 1, 1);

                            player.yspeed = 10;

                            // Drops two 35-point health pickups, 100 units to each side of the
                            // inside centre and 140 above it.
                            new Items.HealthPickup(new Vector2(GetInsideRect().Center.X - 100, GetInsideRect().Center.Y-140), 35);
                            new Items.HealthPickup(new Vector2(GetInsideRect().Center.X + 100, GetInsideRect().Center.Y - 140), 35);
                        } else {
                            // A hit that cannot break the glass only clangs, but it still returns
                            // HitFull.
                            Sound.Play("clang", 0.5f * hitintensity, RandUnit() * 0.1f + 0.7f, true, hitposition);
                        }
                        return DamageRet.HitFull;
                    } else return DamageRet.Miss;
                }

                //SPARK ACTIVE
                if ((hitboxid == 0 && action!=Action.Dying) || (hitboxid == 0 && action == Action.Dying && CheckCollisionInfo("kick") >= 1)) {
                    // An active spark deflects body hits unless the player is controlling a
                    // FortressVirs or a GigaDengrahx.
                    if (sparkactive) {
                        if (player.enemycontrolling == null || !(player.enemycontrolling is FortressVirs || player.enemycontrolling is GigaDengrahx)) {
                            hitby.Add(shotid);
                            hittime.Add(0);
                            Sound.Play("clang", 0.5f * hitintensity, RandUnit() * 0.1f + 0.5f, true, hitposition);
                            new ParticleGuard(hitposition + AngleToVector(RandAngle()) * RandUnit() * 5, 1, ParticleGuard.PType.Guard);
                            return DamageRet.HitFull;
                        }
                    }
                    if (!sparkactive) {
                        Sound.Play("enemyexplode", 0.8f * hitintensity, 1);
                        Sound.Play("enemyexplode", 0.8f * hitintensity, 0);
                        Sound.Play("explode2", 1 * hitintensity, 1);
                        // Each body hit while the spark is down lowers sparkregentime by 1.5 times
                        // the damage, so 10 damage lowers it by 15.
                        sparkregentime -= (int)(damage * 1.5f);
                        if (player.enemycontrolling == null || !(player.enemycontrolling is FortressVirs)) {
                            if (version > 0) damage = (int)(damage * 0.8f);
                        }
                    }
                    // While dying, a kick on hitbox 0 does not return here. It falls through to
                    // the next block, whose condition also matches it.
                    if (action != Action.Dying) {
                        return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                    }
                }
                if ((hitboxid != 0 && action!=Action.Dying) || (hitboxid == 0 && action == Action.Dying && CheckCollisionInfo("kick") >= 1)) {
                    // Spark hitboxes only count while the spark is up.
                    if (!sparkactive) {
                        return DamageRet.Miss;
                    }

                    sparkhitpoints -= damage;
                    // One lightning particle is spawned per point of damage, so the count of
                    // particles grows with the size of the hit.
                    for (int i = 0; i < damage; i++) {
                        ParticleSp p = new ParticleSp(ParticleSpType.Lightning);
                        p.position = position + collisionoffset[1];
                        p.position2 = p.position;
                        p.speed = AngleToVector(RandAngle()) * 30;
                        p.deletetime = 1;
                        p.deletespeed *= 2;
                        p.customlasercolor = true;
                        p.colortarget = new Color(0, 0, 0);
                        p.laserwidth *= 50;
                        p.wrap = false;
                    }
                    // The spark shuts off when its points run out and laserpercent is zero, or
                    // right away when the player controls this boss, and sparkregentime is set to
                    // 900.
                    if ((sparkhitpoints <= 0 && laserpercent==0) || player.enemycontrolling==this) {
                        sparkactive = false;
                        sparkregentime = 900;
                        damagecolor = 0;
                        Sound.Play("lightning", 1, 1);
                        Sound.Play("shutdown2", 1, 1);
                    }
                    if ((player.enemycontrolling != null && player.enemycontrolling is FortressVirs) || player.enemycontrolling==this) {
                        if (action != Action.Dying) {
                            Sound.Play("enemyexplode", 1, 1);
                            shieldflashpercent = 2;
                        }
                        // Quadruples the intensity that is passed on to base.Damage further down.
                        hitintensity *= 4;

                        //HIT DURING CUTSCENE
                        if (CheckCollisionInfo("kick") >= 1 && action==Action.Dying) {
                            // Setting faceBroken and explodetimer makes every later hit miss at
                            // the top of Damage.
                            hitby.Add(shotid);
                            hittime.Add(0);

                            faceBroken = true;
                            facebrokenframes = 60 * 3 + 5;
                            FortressVirs fv = null;
                            // If there is more than one FortressVirs, the last one in enemies is
                            // the one given the victory delay.
                            foreach (Enemy enemy in enemies) {
                                if (enemy is FortressVirs) {
                                    fv = enemy as FortressVirs;
                                }
                            }
                            if (fv != null)
                                fv.attack = FortressVirs.Attack.VictoryHitDelay;
                            explodetimer = 60 * 2;

                            Sound.Play("shing", 1, -1);
                            Sound.Play("ninja", 1, -1);
                            Sound.Play("enemyexplode", 1, -1);
                            Sound.Play("lightning", 1, -1);

                            for (int i = 0; i < 100; i++) {
                                // rand.Next needs brickheight to be 120 or less, because it throws
                                // when its minimum is greater than its maximum.
                                int time = rand.Next(brickheight, 120);
                                Vector2 vel = AngleToVector(RandAngle()) * ((float)rand.NextDouble() * 600 + 600);
                                ParticleSp p = new ParticleSp(ParticleSpType.Lightning);
                                p.position = hitposition;
                                p.position2 = p.position;
                                // For example, a velocity of length 900 with time 60 gives speed2
                                // of length 15 and an acceleration of length 0.5, both pointing
                                // opposite to vel.
                                p.speed2 = vel / -time;
                                p.acceleration = -vel / (0.5f * time * time);
                                p.speed = Vector2.Zero;
                                p.deletetime = time;
                                p.deletespeed = 1;
                                p.customlasercolor = true;
                                p.wrap = false;
                                p.laserwidth *= 10;
                                p.colortarget = new Color(0, 0, 1f);
                            }

                            // Music only fades out when the boss is not player-controlled.
                            if (!IsControlled()) Sound.MusicFade(100);

                            ScreenFlash(1, 30);
                            ShakeScreen(60 * 2, 10);

                            return DamageRet.HitFull;
                        }
                    }
                    // Restoring hitpoints lets base.Damage run its hit effects and return its
                    // result without spark hits lowering the boss's health.
                    int oc = hitpoints;
                    DamageRet r = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                    hitpoints = oc;
                    damagecolor = 0;
                    return r;
                }

                // Any hit no branch above takes misses, for example a non-kick on hitbox 0 while
                // dying.
                return DamageRet.Miss;
            }

            /// <summary>
            /// The empty override draws nothing in this method.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font) {

            }
        }

    }
}
