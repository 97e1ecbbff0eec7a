/*
 * Runs an enemy's death: it awards achievements, counts the kill, plays sounds, spawns particle
 * effects that depend on the kind of hit that finished it, and can drop weapon, health or ammo
 * pickups. Bosses, and version-3 enemies outside Mission mode, can die in two stages: the first
 * call with deathdelay at 0 only freezes the game, plays a sound burst, sets deathdelay and
 * returns, and a later call runs the full death. When a version-3 enemy outside Mission dies with
 * no other boss left, every other living, uncontrolled, unfriendly enemy is killed through its own
 * Death() with scoring off and item drops suppressed. The method reads and writes many shared
 * fields on Main, such as the enemy list, freeze and shake state, kill counters and the
 * health-drop streak.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ICSharpCode.SharpZipLib.Zip;
using System.IO.Compression;

namespace kitty
{
    public partial class Main : Game
    {
        ////////////////////////////////////////////////////////////////////////////////
        //Enemy

        public partial class Enemy
        {
            /// <summary>
            /// Can be called more than once for the same enemy: a staged first call returns early,
            /// and the main effects block is guarded by the dead flag. It is also called on other
            /// enemies from inside the last-boss sequence further down.
            /// </summary>
            public virtual void Death()
            {
                
                // The "jump" achievement needs all of the following: the player is Boki, the mode
                // is Endless, the enemy is version 3 or a boss, a stomp is recorded among its
                // collision info, and Cheats.AllowSave() agrees.
                if (player is Boki && gamemode == GameMode.Endless)
                {
                    if (version == 3 || isBoss)
                    {
                        if (CheckCollisionInfo("stomp") > 0 && Cheats.AllowSave())
                        {
                            achievements.Add("jump", 1);
                        }
                    }
                }
                // Staged death applies to any boss, and to version-3 enemies outside Mission mode.
                if ((version == 3 && gamemode != GameMode.Mission) || isBoss)
                {
                    // deathdelay == 0 marks the first call. Shadowmetal, Dayelo, non-enemy,
                    // small-effect and database entries skip the staging and fall straight through
                    // to the full death below.
                    if (deathdelay == 0 && !shadowmetal && !isDayelo && isEnemy && !smallerdeatheffect && !inDatabase)
                    {
                        // Pauses all running sounds before the burst of explosion sounds that
                        // follows.
                        Sound.PauseAll();
                        
                        {
                            // Counts the bosses that are still alive and not shadowmetal, leaving
                            // this one out. Zero means this is the last boss.
                            int bossesleft = 0;
                            for (int i = 0; i < enemies.Count(); i++)
                            {
                                if (enemies[i].isBoss && !enemies[i].dead && !enemies[i].shadowmetal && enemies[i] != this)
                                {
                                    bossesleft++;
                                }
                            }
                            // Two copies of the same sound are placed at the left (x = 0) and
                            // right (x = screenwidth) edges of the screen, both at the vertical
                            // centre offset by cameray.
                            Sound.Play("enemyexplode", 0.8f, 0.1f, true, new Vector2(0, screenheight / 2 + cameray));
                            Sound.Play("enemyexplode", 0.8f, -0.1f, true, new Vector2(screenwidth, screenheight / 2 + cameray));
                            Sound.Play("enemyexplode", 0.8f, -1);
                            Sound.Play("enemyexplode", 0.8f, -0.97f);
                            Sound.Play("konthetlaser", 0.8f, -1f);
                            Sound.Play("explode2", 1f, -1f);
                            Sound.Play("ninja", 0.5f);
                            // Any nonzero deathdelay fails the == 0 test above, so the next call
                            // skips this branch and runs the full death.
                            deathdelay = 3;
                            // The freeze lasts 80 frames for the last boss, 30 for an Inkoyo and
                            // 50 for any other. Only the last-boss case also zeroes
                            // enemiesuntilnextwave.
                            if (bossesleft == 0)
                            {
                                FreezeForFrames(80);
                                enemiesuntilnextwave = 0;
                            }
                            else if (this is Inkoyo)
                            {
                                FreezeForFrames(30);
                            }
                            else
                            {
                                FreezeForFrames(50);
                            }
                            freezeframelayerpriority = true;
                            // Shake and invert values are reset to zero before the big teal
                            // explosion is spawned and the damage tint is cleared.
                            groundshake = 0;
                            groundshakeadd = 0;
                            invertpercent = 0;
                            invertadd = 0;
                            BigExplosion(position, 80, 0, 1, new Color(0, 128, 128));
                            damagecolor = 0;
                            levelendexplosiontimer = 3;
                        }
                        // Returns without marking the enemy dead, counting the kill or dropping
                        // items. All of that happens on the later call.
                        return;
                    }
                }
                // The dead check stops a repeat call from counting the kill or replaying effects
                // twice. Enemies with nodeatheffect, and Dayelo, skip this whole block.
                if (!nodeatheffect && !isDayelo && !dead)
                {
                    // Sets dead, spawning and delete together. The later scans of the enemy list
                    // test dead, so this enemy no longer counts as a living boss or as a target
                    // for the cascade kill.
                    dead = true;
                    spawning = true;
                    delete = true;

                    // Reports the kill position to the cutscene master when it is an Aekros.
                    if (isEnemy && CutsceneMaster is Aekros)
                    {
                        (CutsceneMaster as Aekros).OnPlayerKill(position);
                    }
                    // Kills are counted only for real enemies that are not flagged nokillincrement
                    // and are not controlled. Boki kills go to weapongridboki and every other
                    // player's kills go to weapongridsavant. deltakills grows only for version 3
                    // outside Mission.
                    if (isEnemy && !nokillincrement && !IsControlled())
                    {
                        if (player is Boki)
                        {
                            weapongridboki.totalkills++;
                            weapongridboki.totalkillsthissession++;
                            if (version == 3 && gamemode != GameMode.Mission)
                            {
                                weapongridboki.deltakills++;
                            }
                        }
                        else
                        {
                            weapongridsavant.totalkills++;
                            weapongridsavant.totalkillsthissession++;
                            if (version == 3 && gamemode != GameMode.Mission)
                            {
                                weapongridsavant.deltakills++;
                            }
                        }
                        // killsthisround counts non-friendly, non-shadowmetal enemies outside boss
                        // levels, and bosses inside them. In a boss level, an ordinary enemy still
                        // counts when the last entry in bosses is a Maszylg and this enemy is not
                        // a MaszylgArm. That second branch does not check friendliness or
                        // shadowmetal.
                        if ((!bosslevel || isBoss) && !shadowmetal && !isFriendly && isEnemy)
                        {
                            killsthisround++;
                        }
                        else if (bosses.Count() > 0 && bosses[bosses.Count() - 1] is Maszylg && !(this is MaszylgArm))
                        {
                            killsthisround++;
                        }
                    }
                    // Friendly deaths play the same explosion sound at volume 0.6 instead of 1.
                    // Both use a random value scaled by 0.3 and shifted by -0.4.
                    if (!isFriendly)
                    {
                        Sound.Play("enemyexplode", 1f, RandUnit() * 0.3f - 0.4f, true, position);
                    }
                    else
                    {
                        Sound.Play("enemyexplode", 0.6f, RandUnit() * 0.3f - 0.4f, true, position);
                    }
                    if (!noithirandh)
                    {
                        new ParticleIthirandh(position);
                    }

                    // Each hit type below is tested on its own, so a death that carries several
                    // kinds of collision info shows several effects.
                    if (isEnemy && !isBullet)
                    {
                        //charge shot/lightningbolt effects
                        if (CheckCollisionInfo("electric") > 0)
                        {
                            Sound.Play("zap", 0.7f, 0.8f + RandUnit() * 0.1f);
                            for (int i = 0; i < 3; i++)
                            {
                                // Makes three lightning segments, each at an angle jittered by
                                // RandUnit()*0.5 around AngleTo(hitfrom, Vector2.Zero). Each is
                                // centred halfway toward hitfrom and pushed 5 units along its
                                // angle.
                                float randangle = AngleTo(hitfrom, Vector2.Zero) + RandUnit() * 0.5f;
                                Vector2 spherepos = position + hitfrom / 2 + AngleToVector(randangle) * 5;
                                Vector2 spheredir = AngleToVector(randangle) * 2;
                                ParticleSp p = new ParticleSp(ParticleSpType.Lightning);
                                // Segment i reaches (10 + 5i) times spheredir on each side of its
                                // centre. For i = 0, 1, 2 the lifetimes are 4, 3 and 2, so the
                                // longest segment disappears first.
                                p.deletetime = 4 - i;
                                p.position = spherepos + spheredir * (10 + i * 5);
                                p.position2 = spherepos - spheredir * (10 + i * 5);
                                p.laserwidth *= 30;
                                p.isHitEffect = true;
                            }
                        }

                        //slicing effects
                        if (CheckCollisionInfo("slice") > 0)
                        {
                            Sound.Play("shing", 0.7f, -0.4f + RandUnit() * 0.02f);
                            // hitfrom must be nonzero because its rotated copy is normalized
                            // below, and normalizing a zero vector in XNA gives NaN components.
                            if (hitfrom != Vector2.Zero)
                            {
                                // Makes three streaks with directions rotated by -0.1, 0 and 0.1
                                // radians from hitfrom.
                                for (int i = -1; i <= 1; i++)
                                {
                                    Vector2 p = position + hitfrom;
                                    p += AngleToVector(RandAngle()) * 20;
                                    Vector2 spheredir = RotateVectorAroundPoint(hitfrom, Vector2.Zero, i * 0.1f);
                                    spheredir.Normalize();
                                    float speed = 150;
                                    // Each streak starts 150 units out along spheredir and moves
                                    // back toward p at 150/deletetime per step. Lifetimes are 12,
                                    // 15 and 18. With i = 0 it moves 10 per step for 15 steps,
                                    // covering the full 150.
                                    int deletetime = 15 + i * 3;
                                    Particle pt = new Particle(p + spheredir * speed, -spheredir * speed / deletetime, 4, 11, 11, Color.White, Color.White, 0, deletetime, new Vector2(0.3f, 0.05f), new Vector2(1, 0), AngleTo(Vector2.Zero, spheredir));
                                    pt.isHitEffect = true;
                                }
                            }
                        }

                        //wind
                        CheckCollisionInfo("wind");

                        //plasma explosion
                        if (CheckCollisionInfo("plasma") > 0)
                        {
                            Sound.Play("shine", 1f, 1f, true, position);
                            float randangle = RandAngle();
                            float sizemod = 1.4f;
                            // A plasma value of 2 marks full charge. Full charge gives laser
                            // colour 5 and a yellow shockwave; anything else gives a pink one.
                            bool fullcharge = CheckCollisionInfo("plasma") == 2;
                            for (int i = 0; i < 3; i++)
                            {
                                ParticleSp p = new ParticleSp(ParticleSpType.Laser);
                                p.position = position + hitfrom;
                                p.position2 = position + hitfrom;
                                // The three lasers are π/3 apart. Because speed2 is the negative
                                // of speed, each one stretches both ways, which gives six spokes
                                // evenly spaced around the hit point. Speed is 4.6 × 1.4 = 6.44
                                // times the direction vector.
                                p.speed = AngleToVector(randangle + (float)Math.PI * i / 3) * 4.6f * sizemod;
                                p.speed2 = -p.speed;
                                p.deletetime = rand.Next(13, 17);
                                p.deletespeed *= 2;
                                if (fullcharge)
                                {
                                    p.lasercolor = 5;
                                }
                            }
                            // A shockwave sprite at the hit point, with colorbias 0.2, drawn from
                            // a fixed rectangle of the texture.
                            Particle sh = new Particle(position + hitfrom, Vector2.Zero,
                            -1, 0, 3.5f * sizemod, fullcharge ? Color.Yellow : Color.Pink, Color.TransparentWhite, 0, 20);
                            sh.draw = true;
                            sh.rect = new Rectangle(961, 385, 62, 62);
                            sh.colorbias = 0.2f;
                        }

                        // An ultimate kill freezes for 15 frames, shakes the screen and spawns a
                        // big explosion in one random hue. It then spawns 20 circle explosions
                        // inside the enemy's collision circles, tinted near that hue.
                        if (CheckCollisionInfo("ultimate") > 0)
                        {
                            FreezeForFrames(15);
                            ShakeScreen(10, 20);
                            Sound.Play("enemyexplode", 1f, -1f, true, position);
                            Sound.Play("bossexplode", 1f, 0.9f + RandUnit() * 0.1f, true, position);
                            Sound.Play("nuke4", 1f, 0.9f + RandUnit() * 0.1f, true, position);
                            float hue = RandUnit();
                            BigExplosion(position + hitfrom, 30, 0.1f, 0.3f, HSV(hue, 1, 1));
                            for (int i = 0; i < 20; i++)
                            {
                                // Guards against an empty collisionradius list, because a chosen
                                // index of 0 would be out of range. collisionoffset is read with
                                // the same index c, so it needs at least as many entries.
                                if (collisionradius.Count() > 0)
                                {
                                    int c = rand.Next(0, collisionradius.Count());
                                    Vector2 radiusdisplace = Vector2.One;
                                    // Rejection sampling: the starting point (1,1) has squared
                                    // distance 2, so the loop always runs at least once. It keeps
                                    // drawing until the point lies within distance 1 of the
                                    // origin, and that point is then scaled by the circle radius
                                    // plus 50.
                                    while (DistanceSq(Vector2.Zero, radiusdisplace) > 1)
                                    {
                                        radiusdisplace = new Vector2(RandUnit(), RandUnit());
                                    }
                                    // The second argument grows as i*2 + 10, from 10 for the first
                                    // explosion to 48 for the twentieth.
                                    ParticleCircleExplosion nuke3 = new ParticleCircleExplosion(position + collisionoffset[c] + radiusdisplace * (collisionradius[c] + 50), i * 2 + 10, 12, 0.5f + (float)rand.NextDouble(), Color.White, HSV(hue + RandUnit() * 0.1f, 1, 1));
                                }
                            }
                        }
                        // A megajump kill gets a shorter 10-frame freeze, a shake and one big
                        // explosion, with no scatter of circle explosions.
                        if (CheckCollisionInfo("megajump") > 0)
                        {
                            FreezeForFrames(10);
                            ShakeScreen(10, 20);
                            Sound.Play("explode2", 0.8f, -0.9f + RandUnit() * 0.1f, true, position);
                            float hue = RandUnit();
                            BigExplosion(position + hitfrom, 30, 0.1f, 0.3f, HSV(hue, 1, 1));
                        }

                        // A godlaser kill mirrors the ultimate scatter, but freezes for only 5
                        // frames and gives each circle explosion its own random hue instead of one
                        // shared hue.
                        if (CheckCollisionInfo("godlaser") > 0)
                        {
                            FreezeForFrames(5);
                            ShakeScreen(10, 20);
                            Sound.Play("enemyexplode", 1f, -1f, true, position);
                            Sound.Play("bossexplode", 1f, 0.9f + RandUnit() * 0.1f, true, position);
                            for (int i = 0; i < 20; i++)
                            {
                                if (collisionradius.Count() > 0)
                                {
                                    int c = rand.Next(0, collisionradius.Count());
                                    Vector2 radiusdisplace = Vector2.One;
                                    while (DistanceSq(Vector2.Zero, radiusdisplace) > 1)
                                    {
                                        radiusdisplace = new Vector2(RandUnit(), RandUnit());
                                    }
                                    ParticleCircleExplosion nuke3 = new ParticleCircleExplosion(position + collisionoffset[c] + radiusdisplace * (collisionradius[c] + 50), i * 2 + 10, 12, 0.5f + (float)rand.NextDouble(), Color.White, HSV(RandUnit(), 1, 1));
                                }
                            }
                        }
                    }


                    {
                        // Spawns 10 white sparks, or 5 with smallerdeatheffect. Each has a
                        // whole-degree random direction and a speed between 5 and 10.
                        int particlec = 10;
                        if (smallerdeatheffect)
                        {
                            particlec = 5;
                        }
                        for (int i = 0; i < particlec; i++)
                        {
                            float randangle = MathHelper.ToRadians(rand.Next(0, 360));
                            float randspeed = (float)rand.NextDouble() * 5 + 5;
                            Vector2 randspeedv = AngleToVector(randangle) * randspeed;
                            Particle p = new Particle(position, randspeedv, 4, 5, 5,
                            Color.White, Color.White, 0, rand.Next(10, 20), new Vector2((float)rand.NextDouble(), 0.025f), new Vector2(0, 0.025f), randangle);
                        }
                        {
                            // Red is used only for non-friendly enemies with version 2 or lower.
                            // Every other case uses white.
                            Color pc;
                            if (isFriendly)
                            {
                                pc = Color.White;
                            }
                            else if (version <= 2)
                            {
                                pc = Color.Red;
                            }
                            else
                            {
                                pc = Color.White;
                            }
                        
                            // The effect size comes from aurasize unless targetsizeoverride is
                            // nonzero, and it is never less than 2.
                            float size = aurasize;
                            if (targetsizeoverride != 0)
                            {
                                size = targetsizeoverride;
                            }
                            if (size < 2)
                            {
                                size = 2;
                            }
                        
                            {
                                // Gives a particlecb by particlecb grid of circle explosions. A
                                // size of 2 gives 4, which is 16 explosions; a size of 10 gives 8,
                                // which is 64. The version-3 branch below replaces this count.
                                int particlecb = (int)(size / 2 + 3);

                                // Version-3 enemies in Mission mode get their own burst: two
                                // sounds, a 10-frame freeze, and two particle sprays whose counts
                                // come from 120 and 200 scaled by strength 0.7, about 84 and 140.
                                if (version == 3 && gamemode == GameMode.Mission && !shadowmetal && isEnemy)
                                {
                                    Sound.Play("bossexplode", 1f, 1f, true, position);
                                    Sound.Play("explode2", 1f, -1f, true, position);
                                    FreezeForFrames(10);
                                    float strength = 0.7f;
                                    int divideraturation = 3;
                                    for (int i = 0; i < 120 * strength; i++)
                                    {
                                        float dir = RandAngle();
                                        new Particle(position, AngleToVector(dir) * RandUnit() * 10f, 5, 1, 0, Color.White, HSV(dir / (MathHelper.PiOver2 * 4), 0.4f, 1f), 0, (int)(rand.Next(brickheight, 240) * strength) / divideraturation, Vector2.One, new Vector2(1, 0), dir, 0);
                                    }
                                    for (int i = 0; i < 200 * strength; i++)
                                    {
                                        // Lifetime is (int)(r*0.7)/3 for r drawn from 200 to 359.
                                        // For example, r = 300 gives 210/3 = 70.
                                        int deletetime = (int)(rand.Next(200, 360) * strength) / divideraturation;
                                        Particle p = new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 4f, 100, 1, 0, Color.White, HSV((float)rand.NextDouble(), 0.3f, 1f), 0, deletetime, new Vector2(1, 1), new Vector2(0, 0), 0, 5);
                                        p.rect = new Rectangle(rand.Next(0, 2) * 64, 256, 64, 64);
                                        // Acceleration is a random vector divided by deletetime,
                                        // so longer-lived particles drift more gently.
                                        p.acceleration = AngleToVector(RandAngle()) * RandUnit() * 1f / deletetime;
                                    }
                                    Particle k = new Particle(position, Vector2.Zero, 1, 10, 10, GetDistortionColor(-MathHelper.PiOver2, 1), Color.TransparentBlack, 1, 30, 7);
                                    k.isHitEffect = true;
                                    k.draw = true;
                                }

                                // Outside Mission, version-3 enemies always get a 30×30 grid,
                                // which is 900 circle explosions. In the database the count is
                                // halved to 15, which is 225.
                                if (version == 3 && gamemode != GameMode.Mission && !shadowmetal && isEnemy)
                                {
                                    particlecb = 30;
                                    if (inDatabase)
                                    {
                                        particlecb /= 2;
                                    }
                                    for (int i1 = 0; i1 < particlecb; i1++)
                                    {
                                        for (int j = 0; j < particlecb; j++)
                                        {
                                            // randdistmod = j/particlecb runs from 0 up to 29/30.
                                            // It scales the spread (up to 200 units), the size and
                                            // the alpha together, so later columns are wider,
                                            // bigger and more opaque.
                                            float randdistmod = (float)j / particlecb;
                                            // The size factor Math.Min(size/2, 2) stops at 2, so
                                            // enemies bigger than size 4 do not grow this effect
                                            // further.
                                            ParticleCircleExplosion nuke3 =
                                            new ParticleCircleExplosion(position + AngleToVector(RandAngle()) * RandUnit() * 200f * randdistmod, i1 * 3, 8 + j * 2, (1 + RandUnit()) * Math.Min(size / 2, 2) * randdistmod, new Color(1f, 1f, 1f, randdistmod), new Color(1f, 1f, 1f, randdistmod));
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < particlecb; i++)
                                    {
                                        for (int j = 0; j < particlecb; j++)
                                        {
                                            // In the general case the scatter radius is size*30,
                                            // so bigger enemies spread their explosions wider. The
                                            // end colour is pc.
                                            ParticleCircleExplosion nuke3 =
                                            new ParticleCircleExplosion(position + AngleToVector(RandAngle()) * RandUnit() * size * 30, i * 3, 8 + j * 3, (1 + RandUnit()) * Math.Min(size / 2, 2) * 0.8f, Color.White, pc);
                                        }
                                    }
                                }
                            }
                            // Adds a single non-wrapping flash particle unless the smaller death
                            // effect is requested.
                            if (!smallerdeatheffect)
                            {
                                Particle p2 = new Particle(position, Vector2.Zero, 6, 0, 15,
                                        new Color(255, 255, 150, 200), Color.TransparentBlack, 1, brickheight, 1);
                                p2.wrap = false;
                            }
                            // The Confetti cheat adds a bonus effect. Bosses, and version-3
                            // enemies outside Mission, repeat it 4 times, with multiplier 4
                            // stretching lifetimes and sizes.
                            if (Cheats.Active(Cheat.Confetti))
                            {
                                int repeatnum = 1;
                                int multiplier = 1;
                                if ((version == 3 && gamemode != GameMode.Mission) || isBoss)
                                {
                                    repeatnum = 4;
                                    multiplier = 4;
                                }
                                for (int deathrepeat = 0; deathrepeat < repeatnum; deathrepeat++)
                                {
                                    int deatheffectcount = 12;
                                    // The seed mixes enemytype, type, typesub, version, Randomseed
                                    // and the repeat index. The same kind of enemy therefore picks
                                    // the same effect for a given Randomseed, while each repeat
                                    // can pick a different one.
                                    int deatheffectrandomseed = enemytype * 4011 + type * 439 + typesub * 3413 + version * 3921 + Randomseed + deathrepeat * 391;
                                    Random effectrand = new Random(deatheffectrandomseed);
                                    deatheffectrandomseed = effectrand.Next(0, deatheffectcount);
                                    // Two numbers are drawn from the seeded generator and the
                                    // second one picks the effect, 0 to 11. Hues come from
                                    // Main.rand instead, so colours still change from kill to
                                    // kill.
                                    deatheffectrandomseed = effectrand.Next(0, deatheffectcount);
                                    float randhue = (float)Main.rand.NextDouble();
                                    if (deatheffectrandomseed == 0)
                                    {
                                        Sound.Play("squeak", 0.8f, (RandUnit()) * 0.2f + 0.2f, true, position);
                                        for (int i = 0; i < 40; i++)
                                        {
                                            // Only the 2.5 term is multiplied, so speeds range
                                            // from 2.5 to 7 with multiplier 1, and from 10 to 14.5
                                            // with multiplier 4.
                                            new Firework(position, AngleToVector(RandAngle()), (float)rand.NextDouble() * 4.5f + 2.5f * multiplier, Main.HSV(randhue + RandUnit() * 0.1f, 0.5f, 1, 1));
                                        }
                                    }

                                    if (deatheffectrandomseed == 1)
                                    {
                                        Sound.Play("glock", 0.8f, (RandUnit()) * 0.1f, true, position);
                                        for (int i = 0; i < 50; i++)
                                        {
                                            new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 10f, 2, 5, 0,
                                            Color.White, Main.HSV(randhue + RandUnit() * 0.1f, 0.5f, 1, 1), RandUnit() * 4, rand.Next(30, brickheight) * multiplier);
                                        }
                                    }

                                    if (deatheffectrandomseed == 2)
                                    {
                                        Sound.Play("glock", 0.8f, (RandUnit()) * 0.1f + 0.3f, true, position);
                                        for (int i = 0; i < 50; i++)
                                        {
                                            Particle p = new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 10f, 2, 3, 0,
                                            Color.White, Main.HSV(randhue + RandUnit() * 0.1f, 0.5f, 1, 1), RandUnit() * 4, rand.Next(30, brickheight) * multiplier);
                                            p.acceleration = AngleToVector(RandAngle()) * RandUnit() * 0.5f;
                                        }
                                    }
                                    if (deatheffectrandomseed == 3)
                                    {
                                        Sound.Play("flame", 0.8f, (RandUnit()) * 0.2f + 0.8f, true, position);
                                        // firstwave turns on one colour channel, or two if the
                                        // second pick lands on a different index. secondwave picks
                                        // a channel that firstwave left off. The while loop always
                                        // ends because at most two of the three channels are set.
                                        bool[] firstwave = new bool[3];
                                        bool[] secondwave = new bool[3];
                                        firstwave[rand.Next(0, 3)] = true;
                                        if (rand.Next(0, 2) == 0)
                                        {
                                            firstwave[rand.Next(0, 3)] = true;
                                        }
                                        int i = rand.Next(0, 3);
                                        while (firstwave[i])
                                        {
                                            i = rand.Next(0, 3);
                                        }
                                        secondwave[i] = true;
                                        for (int i1 = 0; i1 < 4; i1++)
                                        {
                                            // Four fire explosions with sizes 40, 50, 60 and 70
                                            // times multiplier. The integer i1/2 makes the fifth
                                            // argument 5, 5, 6, 6.
                                            new ParticleFireExplosion(position, Vector2.Zero, (40 + i1 * 10) * multiplier, 1, 5 + i1 / 2, new Color(firstwave[0] ? 255 : 0, firstwave[1] ? 255 : 0, firstwave[2] ? 255 : 0), new Color(secondwave[0] ? 255 : 0, secondwave[1] ? 255 : 0, secondwave[2] ? 255 : 0), Color.White, false);
                                        }
                                    }
                                    if (deatheffectrandomseed == 4)
                                    {
                                        Sound.Play("sparkle", 0.8f, 1, true, position);
                                        // A second hue, so the two sprites made in each iteration
                                        // can differ in colour.
                                        float randhue2 = (float)Main.rand.NextDouble();
                                        for (int i = 0; i < 25; i++)
                                        {
                                            Particle p = new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 3f, 2, (float)rand.NextDouble(), (float)rand.NextDouble(),
                                            Color.White, Main.HSV(randhue + RandUnit() * 0.1f, 0.5f, 1, 0), RandUnit() * 7, rand.Next(brickheight, 120) * multiplier);
                                            p.rect = new Rectangle(468, 256, 128, 128);
                                            // Inflate(-2, -2) shrinks the region by 2 on every
                                            // side, so the source becomes (470, 258, 124, 124).
                                            p.rect.Inflate(-2, -2);
                                            p = new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 3f, 2, (float)rand.NextDouble(), (float)rand.NextDouble(),
                                            Color.White, Main.HSV(randhue2 + RandUnit() * 0.1f, 0.5f, 1, 0), RandUnit() * 7, rand.Next(brickheight, 120) * multiplier);
                                            p.rect = new Rectangle(468, 384, 128, 128);
                                            p.rect.Inflate(-2, -2);
                                        }
                                    }
                                    if (deatheffectrandomseed == 5)
                                    {
                                        ShakeScreen(10, 5f);
                                        Sound.Play("explode2", 0.8f, RandUnit() * 0.2f, true, position);
                                        for (int i = 0; i < 50; i++)
                                        {
                                            ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                                            p.position = position;
                                            p.speed = AngleToVector(RandAngle()) * RandUnit() * 5f;
                                            p.deletetime = rand.Next(30, brickheight) * multiplier;
                                            p.scale = Vector2.One * 8;
                                            // scaleadd is scale divided by -deletetime, so
                                            // deletetime steps of it bring the scale from 8 down
                                            // to 0.
                                            p.scaleadd = p.scale / -p.deletetime;
                                        }
                                    }
                                    if (deatheffectrandomseed == 6)
                                    {
                                        ShakeScreen(10, 5f);
                                        Sound.Play("lightning", 0.8f, RandUnit() * 0.2f + 0.5f, true, position);
                                        for (int i = 0; i < 50; i++)
                                        {
                                            ParticleSp p = new ParticleSp(ParticleSpType.Lightning);
                                            p.position = position;
                                            p.position2 = position;
                                            p.speed = AngleToVector(RandAngle()) * RandUnit() * 5f;
                                            p.colortarget = HSV(randhue + RandUnit() * 0.1f, 1, 1);
                                            p.laserwidth *= 4;
                                            p.deletetime = rand.Next(10, 30) * multiplier;
                                        }
                                    }
                                    if (deatheffectrandomseed == 7)
                                    {
                                        Sound.Play("explode", 0.8f, RandUnit() * 0.2f, true, position);
                                        for (int i = 0; i < 50; i++)
                                        {
                                            ParticleSp p = new ParticleSp(ParticleSpType.Water);
                                            p.position = position;
                                            p.speed = AngleToVector(RandAngle()) * RandUnit() * 3f;
                                            p.deletetime = rand.Next(10, 40) * multiplier;
                                            p.scale = Vector2.One * 1;
                                            p.angle = RandAngle();
                                            // This time scaleadd is positive, so deletetime steps
                                            // of it double the scale from 1 to 2.
                                            p.scaleadd = p.scale / p.deletetime;
                                        }
                                    }
                                    if (deatheffectrandomseed == 8)
                                    {
                                        ShakeScreen(10, 5f);
                                        Sound.Play("enemyexplode", 0.8f, RandUnit() * 0.2f - 0.7f, true, position);
                                        for (int i = 0; i < 50; i++)
                                        {
                                            // Fifty particles evenly spaced on a ring, each moving
                                            // at speed 10.
                                            Vector2 v = AngleToVector(MathHelper.TwoPi * i / 50) * 10;
                                            Particle p = new Particle(position, v, 2, 3, 0,
                                            Color.White, Main.HSV((float)(randhue), 1, 1, 1), 4, 50 * multiplier);
                                            // Acceleration is -v/50, so 50 steps of it bring each
                                            // particle to a stop. The base lifetime is 50 before
                                            // multiplier.
                                            p.acceleration = -v / 50;
                                        }
                                    }
                                    if (deatheffectrandomseed == 9)
                                    {
                                        Sound.Play("shine", 0.8f, RandUnit() * 0.2f - 0.7f, true, position);
                                        float randangle = RandAngle();
                                        for (int i = 0; i < 10; i++)
                                        {
                                            ParticleSp p = new ParticleSp(ParticleSpType.Laser);
                                            p.position = position;
                                            p.position2 = position;
                                            // Ten lasers join point i to point i+1 around a ring.
                                            // Their radii alternate between 1.5 (5*0.3) and 3
                                            // (10*0.3), which traces a five-pointed star outline.
                                            p.speed = AngleToVector(MathHelper.TwoPi * i / 10 + randangle) * (5 + (i % 2) * 5) * 0.3f;
                                            p.speed2 = AngleToVector(MathHelper.TwoPi * (i + 1) / 10 + randangle) * (5 + ((i + 1) % 2) * 5) * 0.3f;
                                            p.customlasercolor = true;
                                            p.colortarget = HSV(randhue + RandUnit() * 0.1f, 1, 1);
                                            p.laserwidth *= 2;
                                            p.deletetime = rand.Next(50, 80) * multiplier;
                                        }
                                    }
                                    if (deatheffectrandomseed == 10)
                                    {
                                        Sound.Play("sparkle", 0.8f, RandUnit() * 0.2f + 0.3f, true, position);
                                        float randangle = RandAngle();
                                        int dir = rand.Next(0, 2) * 2 - 1;
                                        for (int i = 0; i < 120; i++)
                                        {
                                            // Makes a spiral. The angle steps 0.1 radian per
                                            // particle in the direction dir, speed grows as i/20
                                            // up to 5.95, hue shifts by up to 119/300, and
                                            // lifetime falls from 100 to 41 before multiplier.
                                            Particle p = new Particle(position, AngleToVector(i * 0.1f * dir + randangle) * (i / 20f), 2, 2, 0,
                                            Color.White, Main.HSV(randhue + i / 300f, 1, 1, 1), 4, (100 - i / 2) * multiplier);
                                        }
                                    }
                                    if (deatheffectrandomseed == 11)
                                    {
                                        Sound.Play("nuke4", 0.8f, 1f, true, position);
                                        for (int j = 0; j < 4; j++)
                                        {
                                            for (int i = 0; i < 15; i++)
                                            {
                                                ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                                                p.position = position;
                                                // Sends fire out along the diagonals at 45, 135, 225
                                                // and 315 degrees, in two layers. In both layers the
                                                // acceleration cancels the starting speed over the
                                                // lifetime. The fast layer also gets a constant -0.1
                                                // in y.
                                                p.speed = AngleToVector(MathHelper.ToRadians(45 + 90 * j)) * 10f + AngleToVector(RandAngle()) * RandUnit() * 2f;
                                                p.deletetime = rand.Next(30, 40) * multiplier;
                                                p.acceleration = -p.speed / p.deletetime + new Vector2(0, -0.1f);
                                                p.scale = Vector2.One * 3f;
                                                p.scaleadd = p.scale / -p.deletetime;
                                                p = new ParticleSp(ParticleSpType.Fire);
                                                p.position = position;
                                                p.speed = AngleToVector(MathHelper.ToRadians(45 + 90 * j)) * 3f + AngleToVector(RandAngle()) * RandUnit() * 1f;
                                                p.deletetime = rand.Next(40, 70) * multiplier;
                                                p.acceleration = -p.speed / p.deletetime;
                                                p.scale = Vector2.One * 5f;
                                                p.scaleadd = p.scale / -p.deletetime;
                                            }
                                        }
                                    }
                                }
                            }
                            // Runs the end sequence for version-3 enemies outside Mission. The
                            // count of other living bosses picks the strength: 1 when none remain,
                            // 0.5 otherwise.
                            if (version == 3 && gamemode != GameMode.Mission && !shadowmetal && isEnemy)
                            {
                                int bossleftestuck = 0;
                                for (int i = 0; i < enemies.Count(); i++)
                                {
                                    if (enemies[i].isBoss && !enemies[i].dead && !enemies[i].shadowmetal && enemies[i] != this)
                                    {
                                        bossleftestuck++;
                                    }
                                }
                                float killdelta = 1f;
                                if (bossleftestuck > 0)
                                {
                                    killdelta = 0.5f;
                                }
                                // The invert explosion is skipped in the database, but the delta
                                // explosion always runs.
                                if (!inDatabase)
                                {
                                    if (bossleftestuck == 0)
                                    {
                                        InvertExplosion(1, 300);
                                    }
                                    else
                                    {
                                        InvertExplosion(0.5f, 300);
                                    }
                                }
                                DeltaExplosion(killdelta);
                                deleteimmediately = true;
                                // deleteimmediately is set before Delete() is called.
                                Delete();
                                if (bossleftestuck == 0)
                                {
                                    // Scoring is turned off and killsthisround is saved in kt. The
                                    // cascade kills below therefore add no score, and restoring kt
                                    // afterwards undoes any change they made to the round's kill
                                    // count.
                                    Scoring.ScoreOff();
                                    int kt = killsthisround;
                                    for (int i = 0; i < enemies.Count(); i++)
                                    {
                                        // Marks every other enemy donotspawnitems, so the drop
                                        // section of their own Death() calls is skipped.
                                        if (enemies[i] != this)
                                        {
                                            enemies[i].donotspawnitems = true;
                                        }
                                    }
                                    CollisionRadiusEnemy(position, 10000, 0xFFFF, -1, new int[] { }, true, 1.5f, Vector2.Zero, 0, false);
                                    for (int i = 0; i < enemies.Count(); i++)
                                    {
                                        // Kills the remaining enemies with hitpoints 0 and a
                                        // direct Death() call. This enemy is already marked dead,
                                        // so it is left out and Death() is not re-entered on it.
                                        if (!enemies[i].dead && !enemies[i].IsControlled() && !enemies[i].isFriendly)
                                        {
                                            enemies[i].hitpoints = 0;
                                            enemies[i].Death();
                                        }
                                    }
                                    Scoring.ScoreOn();
                                    killsthisround = kt;
                                    enemiesuntilnextwave = 0;
                                    // Clears the wave counter and sets the level-end explosion
                                    // timer to 240.
                                    levelendexplosiontimer = 240;
                                }
                                ClearPandemoniumShots();
                                // Deletes every enemy shot that is not player-controlled, whether
                                // or not this was the last boss.
                                foreach (EnemyShot t in enemyshots)
                                {
                                    if (!t.isPlayerControlled)
                                    {
                                        t.delete = true;
                                    }
                                }
                            }
                            damagecolor = 0;
                        }
                    }
                }

                // Drops are skipped for friendly enemies and for enemies marked donotspawnitems.
                // Dayelo drops only when it is the fake one, and nothing drops in the database or
                // while the enemy is controlled.
                if (!donotspawnitems && !isFriendly)
                {
                    if (!isDayelo || isDayeloFake)
                    {
                        if (!inDatabase && !IsControlled())
                        {
                            bool healthdropped = false;
                            bool healthdropattempted = false;
                            if (willdropweapon && weapondrop >= 0)
                            {
                                // Weapon drop 15 always comes with Main.maxammo as its ammo.
                                if (weapondrop == 15)
                                {
                                    ammodrop = Main.maxammo;
                                }
                                if (weapondrop2 >= 0)
                                {
                                    // For a dual drop, the sign picks at random which weapon lands
                                    // 32 pixels to the right and which 32 to the left.
                                    int dualoffset = Main.rand.Next(0, 2) * 2 - 1;
                                    new Items.WeaponPickup(position + new Vector2(32 * dualoffset, 0), weapondrop, (int)(ammodrop * ammomod), false, weapondropsub);
                                    new Items.WeaponPickup(position + new Vector2(-32 * dualoffset, 0), weapondrop2, (int)(ammodrop * ammomod), false, weapondropsub2);
                                }
                                else
                                {
                                    if (weapondrop < 100)
                                    {
                                        new Items.WeaponPickup(position, weapondrop, (int)(ammodrop * ammomod), false, weapondropsub);
                                    }
                                    else
                                    {
                                        // Values of 100 and above become a miscellaneous pickup of
                                        // index weapondrop - 100. Its value is ammodrop in Mission
                                        // and 100 in other modes.
                                        int value = (gamemode == GameMode.Mission ? ammodrop : 100);
                                        new Items.MiscPickup(position, weapondrop - 100, value);
                                    }
                                }
                            }
                            else if (healthchance > 0)
                            {
                                // The bonus grows with the streak of kills that gave no health: 0
                                // misses give -40, 5 give 0 and 10 give +40. Mission mode ignores
                                // the streak.
                                int hpboost = Main.numenemieswithouthealthdrop * 8 - 40;
                                if (Main.gamemode == GameMode.Mission) {
                                    hpboost = 0;
                                }
                                // A total of 80 or more guarantees the drop. Below that, it
                                // succeeds when a roll from 0 to 99 is less than the total.
                                if (Main.rand.Next(0, 100) < healthchance + hpboost || healthchance + hpboost >= 80)
                                {
                                    // Outside Mission, a player at full HP gets no health. The
                                    // attempt is remembered, and it turns into an ammo drop below.
                                    if (player.hitpoints == player.GetMaxHP() && gamemode != GameMode.Mission)
                                    {
                                        healthdropattempted = true;
                                    }
                                    else
                                    {
                                        Items.HealthPickup h = new Items.HealthPickup(position, healthdrop);
                                        if (this is Tasbeht)
                                        {
                                            h.timer += 300;
                                        }
                                        healthdropped = true;
                                    }
                                    // Any successful roll resets the streak, even when the health
                                    // was turned into ammo. A failed roll adds one to it.
                                    numenemieswithouthealthdrop = 0;
                                }
                                else
                                {
                                    numenemieswithouthealthdrop++;
                                }
                            }
                            if (!healthdropped)
                            {
                                // && binds tighter than ||, so ammo drops when a health drop was
                                // turned away, or when the ammochance roll succeeds and no weapon
                                // drop was planned.
                                if (healthdropattempted || Main.rand.Next(0, 100) < ammochance && !willdropweapon)
                                {
                                    // Ammo is given only when at least one of the first three
                                    // weapon slots holds a weapon, or in Mission mode.
                                    if (player.weapon[0] >= 0 || player.weapon[1] >= 0 || player.weapon[2] >= 0 || gamemode == GameMode.Mission)
                                    {
                                        new Items.AmmoPickup(position, (int)(genericammodrop * ammomod));
                                    }
                                }
                            }
                        }
                    }
                }

                if (version == 3 && gamemode != GameMode.Mission)
                {
                    // When no other living version-3 enemy remains, the health bar row this enemy
                    // used is cleared.
                    bool hasfinished = true;
                    for (int i = 0; i < enemies.Count(); i++)
                    {
                        if (enemies[i].version == 3 && enemies[i] != this && !enemies[i].dead)
                        {
                            hasfinished = false;
                        }
                    }
                    if (hasfinished)
                    {
                        healthbardisplay[healthbarrow] = null;
                    }
                }
                
                if (version == 3 && gamemode != GameMode.Mission && !shadowmetal && isEnemy)
                {
                    // The last sound layer of the version-3 death, played without a position.
                    Sound.Play("bossexplode", 1f);
                    Sound.Play("flame", 1f);
                    Sound.Play("gravity", 1f);
                    Sound.Play("gravity", 1f, -1f);
                    Sound.Play("death", 0.5f, -0.7f);
                }

                {
                    if (!lavaimmune && isEnemy)
                    {
                        // Checks for a lava pillar from a point 30 units below the enemy, unless
                        // it is lava-immune.
                        CheckIfExplosionCreatesLavaPillar(position + new Vector2(0, 30));
                    }
                    // Uses an exact type comparison, so subclasses of Maszylg do not count. The
                    // last hit types must include -4.
                    if (GetType() == typeof(Maszylg) && lasthittype.Contains(-4) && Cheats.AllowSave())
                    {
                        achievements.Add("penguin", 1);
                    }
                    // Targets, and every enemy during training, are saved as lasttarget.
                    if (isTarget || Main.training)
                    {
                        lasttarget = this;
                    }
                }
            }
        }
    }
}
