/*
 * Applies one hit to an enemy and reports whether it missed, landed without lowering hitpoints, or
 * landed fully. Damage first adjusts the incoming number for training, friendly fire,
 * collision-info tags such as "electric", weather and defense. It then subtracts the result from
 * hitpoints, records the loss in hitdamage, and drives knockback, sound, particles, score and kill
 * bookkeeping from that loss. HandleBossScoring runs only after a hit has removed hitpoints. It
 * turns each threshold step the HP fraction has fallen past into score. Both methods read
 * collisioninfo, which must already hold the tags for the current hit when Damage is called.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty {
    public partial class Main : Game {
        public partial class Enemy {
            /// <summary>
            /// Returns Miss before touching hitpoints when the enemy is controlled, stomp-immune
            /// against a stomp, or caught by HixantSucking. It returns HitPartial when hitpoints
            /// end unchanged or the enemy is Exgal or Aekros, and HitFull otherwise. Its outputs
            /// are left on the enemy in fullhitdamage, hitdamage, shotdamage, hitfrom, knockback,
            /// hitby and hittime.
            /// </summary>
            public virtual DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense = false, float hitintensity = 1f, bool hitdistort = false, float hitknockback = 0f, Vector2 knockbackdir = default(Vector2), int hitboxid = -1) {
                // In the training last area, only hits with fewer than two shot types are halved,
                // by integer division, so 7 becomes 3.
                if (training && Training.inlastarea && shottype.Length < 2) {
                    damage /= 2;
                    hitintensity /= 2;
                }
                // Friendly damage is capped at 15 and never distorts the screen. Its hitpoint loss
                // is undone further down, so only the effects remain.
                if (isFriendlyDamage) {
                    hitdistort = false;
                    if (damage > 15) {
                        damage = 15;
                    }
                }
                if (IsControlled()) {
                    return DamageRet.Miss;
                }
                if (CheckCollisionInfo("stomp") > 0 && immunetostomp) {
                    return DamageRet.Miss;
                }
                // Records the damage after the training and friendly adjustments but before the
                // electric boost and defense.
                fullhitdamage = damage;
                if (HixantSucking()) {
                    return DamageRet.Miss;
                }
                int ohitpoints = hitpoints;
                int odefense = defense;
                // Piercing zeroes only the local copy; the defense field stays unchanged.
                if (piercedefense) {
                    odefense = 0;
                }
                // A single shot type of -7 adds the "ultimate" tag to collisioninfo, so later
                // CheckCollisionInfo calls can see it.
                if (shottype.Length == 1 && shottype[0] == -7) {
                    collisioninfo.Add($"ultimate:1");
                }
                // Electric hits in water or rain deal the larger of the damage and 1.5 times it
                // capped at 30. For example, 10 becomes 15, 25 becomes 30, and 40 stays 40.
                if (CheckCollisionInfo("electric") > 0) {
                    if (IsUnderWater(hitposition) || IsWeather(WeatherEffect.Rain)) {
                        float percent = damage*1.5f;
                        if (percent > 30) {
                            percent = 30;
                        }
                        damage = Math.Max(damage, (int)percent);
                    }
                }
                // A kick-immune enemy takes no hitpoint loss here and only gets its knockback set.
                // The general knockback step below still adds to it when hitknockback is nonzero.
                if (CheckCollisionInfo("kick") > 0 && immunetokick) {
                    hitthisframe = true;
                    hit = true;
                    // Falls back to pushing away from hitfrom, which at this point still holds the
                    // previous hit's offset because it is reassigned only further down.
                    if (knockbackdir == Vector2.Zero) {
                        knockbackdir = -AngleToVector(AngleTo(Vector2.Zero, hitfrom));
                    }
                    if (hitknockback != 0) {
                        knockback = hitknockback * knockbackdir * 4;
                        if (IsWeather(WeatherEffect.Sandstorm)) {
                            knockback *= 2;
                            SandstormHitEffect(hitposition, hitintensity*5);
                        }
                    }
                } else {
                    float defensepercent = this.defensepercent;
                    // Stationary enemies, with basespeed 0, take half the defense percent and half
                    // the hit intensity.
                    if (basespeed == 0) {
                        defensepercent /= 2;
                        hitintensity /= 2;
                    }
                    if (version == 3 || isBoss) {
                        if (gamemode != GameMode.Mission) {
                            // Outside Mission mode, version-3 and boss enemies scale
                            // defensepercent by 1 to 3 with endlessbossalivetime. At 4200 the
                            // factor is (4200-1800)/2400 + 1 = 2, and at 1800 or below it is 1.
                            defensepercent *= MathHelper.Clamp((endlessbossalivetime-1800)/2400f, 0, 2) + 1;
                        }
                    }
                    int realdamage = damage - odefense;
                    if (defensepercent == 1) {
                        // Scaled damage is clamped between 1 (0 if defense absorbed it all) and
                        // the raw damage, then rounded up. For example, damage 10, defense 3 and
                        // decay 0.5 give 3.5, which becomes 4.
                        hitpoints -= (int)Math.Ceiling(MathHelper.Clamp(realdamage * GetDecay(shottype), realdamage>0?1:0, damage));
                    } else {                        
                        float floatreportedhp = realdamage*defensepercent*GetDecay(shottype); 
                        // The upper clamp bound is the unrounded scaled value, so the outer
                        // ceiling still rounds up. With realdamage 7, percent 0.5 and decay 1, the
                        // value 3.5 becomes 4.
                        hitpoints -= (int)Math.Ceiling(MathHelper.Clamp((float)Math.Ceiling(floatreportedhp), realdamage > 0 ? 1 : 0, floatreportedhp));
                    }
                }
                // hitdamage keeps the computed loss even when the next step restores hitpoints, so
                // effects and hit bookkeeping still fire.
                hitdamage = ohitpoints - hitpoints;
                if (shadowmetal || thronetime > 0) {
                    // Shadowmetal or throne enemies get their hitpoints back unless the damage is
                    // exactly 65535.
                    if (damage != 65535) {
                        hitpoints = ohitpoints;
                    }
                }
                shotdamage = hitdamage;
                // Freeze and burn tags apply only when hitpoints were actually lost to
                // non-friendly damage outside throne time.
                if (shotdamage > 0 && CheckCollisionInfo("freeze") > 0 && !isFriendlyDamage && thronetime == 0) {
                    Freeze(CheckCollisionInfo("freeze"));
                }
                if (shotdamage > 0 && CheckCollisionInfo("burn") > 0 && !isFriendlyDamage && thronetime == 0) {
                    Burn(CheckCollisionInfo("burn"), shottype);
                }
                if (gamemode != GameMode.Debug && !inDatabase && Cheats.AllowSave() && !shadowmetal && thronetime == 0 && Scoring.IsScoreOn()) {
                    Scoring.enemydamage += shotdamage;
                }
                // Offset from the enemy to the impact point; the default knockback direction
                // points the opposite way.
                hitfrom = hitposition - position;
                if (knockbackdir == Vector2.Zero) {
                    knockbackdir = -AngleToVector(AngleTo(Vector2.Zero, hitfrom));
                }
                // Base push is 4. A sandstorm doubles it for normal hits or multiplies it by 1.5
                // for friendly ones. Friendly hits then double it again, so a friendly hit in a
                // sandstorm pushes 12.
                if (hitknockback != 0) {
                    float knockbackpower = 4;
                    if (IsWeather(WeatherEffect.Sandstorm)) {
                        if (isFriendlyDamage) {
                            knockbackpower *= 1.5f;
                        } else {
                            knockbackpower *= 2;
                            SandstormHitEffect(hitposition, hitintensity * hitdamage);
                        }
                    }
                    if (isFriendlyDamage) {
                        knockbackpower *= 2;
                    }
                    knockback += hitknockback * knockbackdir * knockbackpower;
                }
                if (hitdamage > 0) {
                    // Tells any Konthet whose protecting target is this enemy that its target was
                    // hit.
                    for (int i = 0; i < enemies.Count(); i++) {
                        if (enemies[i] is Konthet && (enemies[i] as Konthet).protecting == this) {
                            (enemies[i] as Konthet).protectinghit = true;
                        }
                    }
                    HandleBossScoring(hitposition, shottype);
                    // Puts this boss into its health bar slot, unless it is in the database,
                    // immune, or a Hixant exists.
                    if (isBoss && !inDatabase && !shadowmetal && thronetime == 0 && healthbarrow >= 0 && !HixantExists()) {
                        healthbardisplay[healthbarrow] = this;
                    }
                    // The screen shakes only past 5 damage. For example, 20 damage at intensity 1
                    // gives 15, so ShakeScreen(15, 5).
                    float farttroublethreshold = (hitdamage - 5)*hitintensity;
                    if (farttroublethreshold > 0) {
                        if (hitdistort && !inDatabase && !shadowmetal && thronetime == 0) {
                            ShakeScreen((int)farttroublethreshold, farttroublethreshold/3);
                        }
                    }
                    if (!shadowmetal && thronetime == 0) {
                        if (isFriendlyDamage) {
                            Sound.Play("enemyhit", 0.4f * hitintensity, RandUnit() * 0.3f + 0.5f, true, hitposition);
                        } else {
                            Sound.Play("enemyhit", 0.8f * hitintensity, RandUnit() * 0.3f, true, hitposition);
                        }
                    } else {
                        Sound.Play("clang", 0.5f * hitintensity, RandUnit() * 0.1f + 0.5f, true, hitposition);
                        if (shadowmetalguardinsteadofimmune && thronetime == 0) {
                            new ParticleGuard(hitposition + AngleToVector(RandAngle()) * RandUnit() * 5 * 1, 1, ParticleGuard.PType.Guard);
                        } else {
                            new ParticleGuard(hitposition + AngleToVector(RandAngle()) * RandUnit() * 5 * 1, 1, ParticleGuard.PType.Immune);
                        }
                    }
                    hitthisframe = true;
                    hit = true;
                    if (!shadowmetal && thronetime == 0) {
                        // Hit flash brightness is 150 plus 20 per point, clamped to 255. For
                        // example, 3 damage gives 210 and 6 or more saturates.
                        damagecolor = (byte)MathHelper.Clamp((float)(hitdamage * 20 + 150), 0, 255);
                    }
                    if (!isFriendlyDamage) {
                        // Spark count is (hitdamage/3 + 3) scaled by intensity, capped at 15. For
                        // example, 9 damage at intensity 1 gives 6 sparks.
                        for (int i = 0; i < MathHelper.Clamp((hitdamage / 3 + 3)*hitintensity, 0, 15); i++) {
                            float angle = MathHelper.ToRadians(rand.Next(0, 360));
                            float speed = (float)rand.NextDouble() * 5;
                            Vector2 speeds = new Vector2((float)Math.Cos(angle) * speed, (float)Math.Sin(angle) * speed);
                            Particle cockcancer = new Particle(hitposition, speeds, 4, 5, 5, Color.White, Color.Black, 0, rand.Next(10, 30), new Vector2(0, 0.015f), new Vector2(1, 0.015f), angle);
                            cockcancer.isHitEffect = true;
                        }
                    }
                    if (!shadowmetal && thronetime == 0) {
                        // Maps damage to a 0..1 hue. For example, 10 damage at intensity 1 gives
                        // 0.35. Values above 1 (more than 23 damage-intensity) also trigger the
                        // extra distortion particle below.
                        float yes = (hitdamage * hitintensity) / 20 - 0.15f;
                        float hue = MathHelper.Clamp(yes, 0f, 1f);
                        Color tehcolor = HSV(hue * 0.8f, 1, 1, 1);
                        if (tehcolor.B == 255) {
                            tehcolor.R += 50;
                            tehcolor.G += 50;
                        }
                        if (isFriendlyDamage) {
                            tehcolor = Color.White;
                            Particle sussy = new Particle(hitposition, Vector2.Zero, -1, 0f, 2f + 3f * hue, Color.White, Color.TransparentWhite, (float)rand.Next(10, 20), (int)(15f + hue * 20f));
                            sussy.rect = new Rectangle(961, 385, 62, 62);
                            sussy.draw = true;
                            sussy.isHitEffect = true;
                        } else {
                            Particle sussy = new Particle(hitposition, Vector2.Zero, -1, 1.5f + 2.5f * hue, 0f, Color.White, tehcolor, (float)rand.Next(10, 20), (int)(15f + hue * 15f));
                            sussy.rect = new Rectangle(961, 449, 62, 62);
                            sussy.draw = true;
                            sussy.isHitEffect = true;
                            sussy = new Particle(hitposition, Vector2.Zero, -1, 0f, 2f + 3f * hue, isFriendlyDamage ? Color.Gray : HSV(hue * 0.8f, 1, 1, 1), Color.TransparentBlack, (float)rand.Next(10, 20), (int)(7f + hue * 15f));
                            sussy.rect = new Rectangle(961, 385, 62, 62);
                            sussy.draw = true;
                            sussy.isHitEffect = true;
                        }
                        // Two streaks at plus and minus 45 degrees around the direction from the
                        // enemy to the impact point.
                        for (int j = -1; j <= 1; j += 2) {
                            Particle cockcancer = new Particle(hitposition, Vector2.Zero, 4, 5f * hue + 1, 5f * hue + 1, tehcolor, tehcolor, 0, (int)(20 + hue * 20), new Vector2(1, 0.01f/hue), new Vector2(1, 0), MathHelper.ToRadians(45*j) + AngleTo(position, hitposition));
                            cockcancer.isHitEffect = true;
                        }
                        if (hitdistort) {
                            Particle cockcancer = new Particle(hitposition, Vector2.Zero, 6, 3 * hitintensity, 10 * hitintensity, new Color(1, 1, 1, 0.1f + hue * 0.9f), Color.TransparentBlack, 1, brickheight, 1);
                            cockcancer.wrap = false;
                            if (yes > 1) {
                                float teehee = MathHelper.Clamp(yes - 1f, 0f, 1f);
                                cockcancer = new Particle(hitposition, Vector2.Zero, 1, 10 * hitintensity, 10 * hitintensity, GetDistortionColor(MathHelper.ToRadians(-90), 0.1f + teehee * 0.9f), Color.TransparentBlack, 1, 30, 7);
                                cockcancer.isHitEffect = true;
                                cockcancer.draw = true;
                            }
                        }
                    }
                }
                // hitby and hittime grow together one entry per hit, so their indexes stay
                // aligned. The "hittime" tag stores a negative start value, otherwise 0.
                if (CheckCollisionInfo("noaddhitby") == 0) {
                    hitby.Add(shotid);
                    if (CheckCollisionInfo("hittime") > 0) {
                        hittime.Add(-CheckCollisionInfo("hittime"));
                    } else {
                        hittime.Add(0);
                    }
                }
                if (hitdamage > 0) {
                    hitid = shotid;
                    lasthittype = shottype;
                }
                // Friendly damage never lowers hitpoints, so it only kills an enemy whose
                // hitpoints were already 0 or less.
                if (isFriendlyDamage) {
                    hitpoints = ohitpoints; // set it back
                }
                if (hitpoints <= 0) {
                    if (this is Tasbeht && enemytype == 1) {
                        EnemyInfo.AddEnemyKill(type, enemytype, 0, 0);
                    }
                    Death();
                    if (gamemode != GameMode.Mission) {
                        // Outside Mission mode the kill score is overridden. nokillincrement gives
                        // 0, otherwise version 3 gives 500 and other bosses 800. Version is
                        // checked first, so a version-3 boss gets 500.
                        if (isBoss || version == 3) {
                            if (nokillincrement) {
                                score = 0;
                            } else if (version == 3) {
                                score = 500;
                            } else {
                                score = 800;
                            }
                        }
                    }
                    if (isEnemy && !inDatabase && score > 0) {
                        // Rewrites the caller's array in place, turning a lone -6 into -2 before
                        // scoring.
                        if (shottype.Length == 1 && shottype[0] == -6) {
                            shottype[0] = -2;
                        }
                        Scoring.AddScore(score, position, shottype, achievements, 1, isBoss || version == 3 ? 2 : 1, 1);
                    }
                    if (isEnemy && !nokillincrement && !inDatabase) {
                        if (shottype.Length > 0) {
                            SetWeaponDecay(shottype);
                            // With Aekros as CutsceneMaster the weapon decay is applied a second
                            // time for the same kill.
                            if (CutsceneMaster is Aekros) {
                                SetWeaponDecay(shottype);
                            }
                            if (this is Waihnt && enemytype == 1 && version >= 2 && player is Boki && Cheats.AllowSave() && shottype.Contains(2) && shottype.Contains(7) && shottype.Contains(8)) {
                                achievements.Add("ninja", 1);
                            }
                            if (player is Boki) {
                                weapongridboki.IncreaseKills(shottype, player);
                            } else {
                                weapongridsavant.IncreaseKills(shottype, player);
                            }
                            if (player.hitpoints == 0 && Cheats.AllowSave()) {
                                achievements.Add("revenge", 1);
                            }
                        }
                        // Some variants record their kill under a fixed type and version instead
                        // of their own. Shadow or exalted Exchikke fold enemytype into 0..2 with
                        // modulo 3.
                        if (isDayelo) {
                            EnemyInfo.AddEnemyKill(8, 0, 1, version);
                        } else if (this is Pirhibyt && (this as Pirhibyt).wasEjectorLeethee) {
                            EnemyInfo.AddEnemyKill(3, 0, 1, 2);
                        } else if (this is Gehligrukai && (this as Gehligrukai).throne) {
                            EnemyInfo.AddEnemyKill(57, 0, 1, 0);
                        } else if (this is Exchikke && ((this as Exchikke).shadow || (this as Exchikke).exalted)) {
                            EnemyInfo.AddEnemyKill(type, enemytype%3, 1, version);
                        } else {
                            EnemyInfo.AddEnemyKill(type, enemytype, 1, version);
                        }
                    }
                    
                    // A delayed death gets a burst of 8 streaks. Each has a constant deceleration
                    // equal to its start speed over its 80-step duration, so it slows toward zero.
                    if (deathdelay > 0) {
                        Particle cockcancer = new Particle(hitposition, Vector2.Zero, 0, 0.5f, 0f, Color.White, Color.TransparentWhite, (float)rand.Next(10, 20), brickheight);
                        cockcancer.rect = new Rectangle(961, 449, 62, 62);
                        cockcancer.draw = true;
                        for (int i = 0; i < 8; i++) {
                            Vector2 speedy = AngleToVector(i*MathHelper.TwoPi/8+1)*5;
                            int duration = 80;
                            Particle foam = new Particle(hitposition, speedy, 4, 3, 3, Color.White, Color.White, 0, duration, new Vector2(1, 0.07f), new Vector2(1, 0.01f), AngleTo(Vector2.Zero, speedy));
                            foam.acceleration = -speedy/duration;
                            foam.draw = true;
                            foam.isHitEffect = true;
                        }
                    }
                }
                // Reached even for hits that killed, since only unchanged hitpoints or the Exgal
                // and Aekros types pick the partial result.
                if (hitpoints == ohitpoints || this is Exgal || this is Aekros) {
                    return DamageRet.HitPartial;
                }
                // Starts the 900-step timer only when it is negative, so a running timer is not
                // reset.
                if (!isBoss && scoringexploittime < 0 && gamemode == GameMode.Mission) {
                    scoringexploittime = 15*60;
                }
                return DamageRet.HitFull;
            }
            /// <summary>
            /// Pays score for each threshold step the HP fraction has dropped below. It lowers
            /// bosscombothreshold by bosscombothresholddrain per step, so later calls pay only for
            /// new steps.
            /// </summary>
            public void HandleBossScoring(Vector2 hitposition, int[] shottype) {
                int extrascore = 0;
                // For example, threshold 0.9, drain 0.1 and HP at 65% pay three steps and leave
                // the threshold at 0.6. The loop stops once the threshold is no longer above the
                // drain.
                while ((isBoss || this is FortressVirsCrystal || this is GigaDengrahxCrystal) && bosscombothreshold > bosscombothresholddrain && GetHP() / (float)GetMaxHP() < bosscombothreshold) {
                    bosscombothreshold -= bosscombothresholddrain;
                    if (gamemode == GameMode.Mission) {
                        float multiplyscore = 1f;
                        // Kumalo with a version above 0 pays a quarter as much against Boki and
                        // half against other players.
                        if (this is Kumalo || this is KumaloHead) {
                            if (version > 0) {
                                if (player is Boki) {
                                    multiplyscore /= 4;
                                } else {
                                    multiplyscore /= 2;
                                }
                            }
                        }
                        // Mission steps add twice the drained share of max HP. For example, 1000
                        // max HP and a 0.1 drain give 200 per step.
                        extrascore += (int)(hitpointmax * bosscombothresholddrain * 2 * multiplyscore);
                    } else {
                        // Outside Mission mode, each step instead gives 5 points right away, one
                        // more enemy before the next wave, and 0.03 threat.
                        Scoring.AddScore(5, hitposition, shottype, achievements, 1, 1, 0.3f);
                        enemiesuntilnextwave++;
                        threatmod += 0.03f;
                    }
                }
                // The Mission total is awarded once, after all crossed steps are summed.
                if (extrascore > 0) {
                    Scoring.AddScore(extrascore, hitposition, shottype, achievements, 1, 1, 1f);
                }
            }
            /// <summary>
            /// The base version does nothing; subclasses can override it to add their own
            /// behaviour.
            /// </summary>
            public virtual void Delete() {
            }
        }
    }
}
