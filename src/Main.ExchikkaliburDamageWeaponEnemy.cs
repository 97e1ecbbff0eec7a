/*
 * Handles two enemy types. Exchikkalibur's damage override decides how each hit lands: some shots
 * miss, some are cut down, some clang off, and LilYolky hits in Super form break shields. A
 * floating weapon enemy is tied to a master Enemy. Each frame it eases toward the orbit point that
 * GetPosition computes around the master. Attack aims it and starts an attack: attackdelay first
 * counts down, then attacktimer falls from 1 to 0 while the blade does damage. Each weapon kind
 * (bow, lance, sword, axe, pike) moves its own way during that time. The weapon deletes itself
 * once its master is gone, and it draws only through DrawSpecial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
    public partial class Main
    {
        public partial class Exchikkalibur : Enemy
        {
            enum Forms { Normal, Shield, Super, Shield1 }

            /// <summary>
            /// The checks run in order, and the first three can end the hit early with Miss or
            /// HitPartial. Only hits that get past them reach base.Damage.
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // Outside Super form, a LilYolky shot misses if any shield slot has run out its
                // block time and is not breaking.
                if (shottype.Length > 0 && shottype[0] == (int)ShotType.LilYolky && form != Forms.Super)
                {
                    for (int a = 0; a < shieldblocktime.Count(); a++)
                        if (shieldblocktime[a] <= 0 && shieldbreaking[a] == 0)
                            return DamageRet.Miss;
                }
                if (shottype.Length == 1 && shottype[0] == (int)ShotType.Meteor && form != Forms.Normal)
                    damage = 1;
                // At 1 hitpoint defense drops to 0, so the finishing hit cannot clang off below.
                if (hitpoints == 1)
                    defense = 0;
                // && binds tighter than ||. A hit clangs if its damage lies between 1 and defense,
                // or if it is a GBCWChain shot while more than 1 hitpoint remains. The shot is
                // recorded in hitby with time 0, and base.Damage is never reached.
                if (damage <= defense && damage >= 1 || shottype.Length > 0 && shottype[0] == (int)ShotType.GBCWChain && hitpoints > 1)
                {
                    Sound.Play("clang", 0.2f, 1, true, position);
                    new ParticleGuard(hitposition + AngleToVector(RandAngle()) * RandUnit() * 10, 1, ParticleGuard.PType.Immune);
                    hitby.Add(shotid);
                    hittime.Add(0);
                    return DamageRet.HitPartial;
                }
                // Every damaging LilYolky hit while above 1 hitpoint gets the explosion below; in
                // Super form it also either gives a critical effect, when shield 0 is already
                // breaking, or breaks a random shield.
                if (shottype.Length > 0 && shottype[0] == (int)ShotType.LilYolky && damage > 0 && hitpoints > 1)
                {
                    if (form == Forms.Super)
                    {
                        if (shieldbreaking[0] >= 1)
                        {
                            new ParticleGuard(hitposition + AngleToVector(RandAngle()) * 50, 1.2f, ParticleGuard.PType.Critical);
                            Sound.Play("enemyexplode", 1 * hitintensity, 1, true, hitposition);
                            FreezeForFrames(7);
                        }
                        else
                        {
                            Sound.Play("clang", 0.9f, 1, true, position);
                            Sound.Play("clang", 0.9f, 0, true, position);
                            Sound.Play("clang", 0.8f, -1, true, position);
                            Sound.Play("yolomowalk", 0.9f, -1, true, position);
                            Sound.Play("yolomowalk", 0.9f, 0, true, position);
                            Sound.Play("yolomowalk", 0.9f, 1, true, position);
                            int i = rand.Next(0, shieldblocked.Count());
                            // The random pick is retried up to 100 times while it lands on a
                            // shield that is already breaking; if all 100 tries fail, the last
                            // pick is used anyway.
                            for (int a = 100; shieldbreaking[i] > 0 && a > 0; a--)
                                i = rand.Next(0, shieldblocked.Count());//don't break shields that are already breaking
                            shieldblocked[i] = null;
                            shieldblocktime[i] = 30;
                        }
                    }
                    Sound.Play("enemyexplode", 1 * hitintensity, -1, true, hitposition);
                    // The doubled intensity is what base.Damage receives.
                    hitintensity *= 2;
                    BigExplosion(hitposition, 8, 0.3f, 0.5f, Color.White);
                    ShakeScreen(20, 10f);
                }
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }

            static Rectangle smokegraphic = new Rectangle(768, 768, 256, 256);
        }

        public class ExchikkaliburWeaponEnemy : Enemy
        {
            public ExchikkaliburWeapon.WType wtype;
            public Enemy master;
            /// <summary>
            /// Falls from 1 to 0 over one attack; 0 means the weapon is idle.
            /// </summary>
            public float attacktimer;
            public float angle;
            public Vector2 shootvector;
            /// <summary>
            /// Frames left before the attack swing starts; during that time attacktimer hardly
            /// moves, except on the axe's second swing, where this is -1.
            /// </summary>
            public int attackdelay;
            /// <summary>
            /// Counts down to an automatic Attack call.
            /// </summary>
            public int framesbeforeattack;
            /// <summary>
            /// Starts true so that no shing plays before the first Attack clears it.
            /// </summary>
            bool madesound = true;
            /// <summary>
            /// The fixed offset from the master at spawn time, used in GetPosition when Randomized.
            /// </summary>
            public Vector2 masteroffset = Vector2.Zero;
            public ExchikkaliburWeaponEnemy(int type, int subtype, Vector2 spawnposition, bool layer, Enemy master)
            {
                position = FindSpawnPoint(spawnposition, true);
                processoffscreen = true;
                diesfrombottom = false;
                diesfromtop = false;
                // 1 = gold, 2 = dark
                if (type >= 2)//2 = dark, 3 = dark gold
                {
                    type -= 2;
                    version = 4;
                }
                enemytype = type;
                ammochance = 0;//0%
                healthchance = 0;//0%
                this.master = master;
                masteroffset = spawnposition - master.position;
                wtype = (ExchikkaliburWeapon.WType)subtype;
                hitpoints = 150 + type * 100;
                if (type == 0)
                {
                    // && binds first: a type 0 Lance, or a type 0 Sword when version is above 0,
                    // gets 100 hitpoints.
                    if (wtype == ExchikkaliburWeapon.WType.Lance || wtype == ExchikkaliburWeapon.WType.Sword && version > 0)
                        hitpoints = 100;
                    willdropweapon = true;
                    weapondrop = 22;
                    weapondropsub = subtype;
                    // Only type 0 drops its weapon, with the subtype shifted by 5 for the
                    // version-4 kind and full ammo.
                    if (version > 0)
                        weapondropsub += 5;//dark
                    ammodrop = maxammo;
                }
                else
                    willdropweapon = false;
                Init();
                immunetostomp = true;

                angle = (float)Math.PI / -2;
                collisionoffset = new List<Vector2>();
                collisionradius = new List<int>();
                // Five circles of radius 20; index 0 stays on the centre and Update moves 1 to 4
                // along the blade each frame.
                for (int a = 0; a < 5; a++)
                {
                    collisionoffset.Add(Vector2.Zero);
                    collisionradius.Add(20);
                }
                score = 0;//exchikkalibur gives no score
                bosscombothreshold = 0;
                if (layer)
                    enemies.Insert(0, this);
                else
                    enemies.Add(this);
            }
            public override void Init()
            {
                base.Init();
                // The bar is named "Regal " plus the weapon name, and only in mission mode; any
                // other weapon type leaves the name empty.
                if (gamemode == Main.GameMode.Mission)
                {
                    string str = "";
                    if (wtype == ExchikkaliburWeapon.WType.Lance)
                        str = "Lance";
                    if (wtype == ExchikkaliburWeapon.WType.Sword)
                        str = "Sword";
                    if (wtype == ExchikkaliburWeapon.WType.Bow)
                        str = "Bow";
                    if (wtype == ExchikkaliburWeapon.WType.Axe)
                        str = "Axe";
                    if (wtype == ExchikkaliburWeapon.WType.Pike)
                        str = "Pike";
                    CreateHealthBar("Regal " + str, false, 1);
                }
            }
            public override void Spawning()
            {
                // Spawning ends at once, with spawnframe at its final value of 20.
                spawning = false;
                spawnframe = 20;
            }
            public override void Death()
            {
                // isBoss is cleared before base.Death, and frame is set to 40 so DeSpawning counts
                // down 40 frames.
                isBoss = false;
                base.Death();
                frame = 40;
            }

            public override void DeSpawning()
            {
                // A type 0 weapon in a mission with items allowed triggers one screen flash and
                // BossDespawning, guarded by bossdespawntimer, and ends despawning at once instead
                // of counting frames.
                if (enemytype == 0 && !donotspawnitems && !inDatabase && gamemode == GameMode.Mission)
                {
                    if (bossdespawntimer == 0)
                    {
                        Main.ScreenFlash(1, 30);
                        bossdespawntimer = 1;
                        BossDespawning();
                    }
                    spawning = false;
                    return;
                }
                frame--;
                if (frame >= 40)
                    frame = 40;
                if (frame <= 0)
                    spawning = false;
            }
            public override void Update()
            {
                // Whenever frame is a multiple of brickheight (frame 0 included), a master no
                // longer in enemies makes this weapon delete itself.
                if (frame % brickheight == 0 && !enemies.Contains(master))
                {
                    hitpoints = 0;
                    spawning = true;
                    delete = true;
                }
                // A deleted master only removes the weapon once it is fully idle, so an attack
                // already under way runs to its end.
                if (master.delete && framesbeforeattack == 0 && attackdelay == 0 && attacktimer == 0)
                {
                    hitpoints = 0;
                    spawning = true;
                    delete = true;
                }
                // In Randomized mode the countdown holds until the weapon is within 100 pixels of
                // its home point (10000 squared).
                if (framesbeforeattack > 0 && (!Randomized || DistanceSq(position, master.position + masteroffset) <= 10000))
                {
                    framesbeforeattack--;
                    if (framesbeforeattack == 0 )
                        Attack();
                }
                if (frame < 80)
                    invincible = true;
                else
                    invincible = false;
                if (frame == 0)
                {
                    Sound.Play("drill", 1, 1, true, position);
                    Sound.Play("bow", 1, -1, true, position);
                }
                // During the first 40 frames the weapon rises by cos(frame·π/80)·10 a frame: 10 at
                // frame 0, about 7.07 at frame 20, near 0 at frame 39.
                if (frame < 40)
                    position.Y -= (float)Math.Cos(frame * MathHelper.PiOver2 / 40) * 10;

                // The shing plays once, on the first frame after attackdelay reaches 0 following
                // an Attack.
                if (attackdelay == 0 && !madesound && wtype != ExchikkaliburWeapon.WType.Bow)
                {
                    Sound.Play("shing", 1, 0, true, position);
                    if (wtype == ExchikkaliburWeapon.WType.Sword)
                        Sound.Play("shing", 1, 1, true, position);
                    if (wtype == ExchikkaliburWeapon.WType.Lance)
                        Sound.Play("swosh", 1, 1, true, position);
                    if (wtype == ExchikkaliburWeapon.WType.Axe || wtype == ExchikkaliburWeapon.WType.Pike)
                        Sound.Play("shing", 1, 0.5f, true, position);
                    if (wtype == ExchikkaliburWeapon.WType.Pike)
                        Sound.Play("laser5", 1, 0, true, position);
                    madesound = true;
                }
                if (wtype == ExchikkaliburWeapon.WType.Bow)
                {
                    // Easing is scaled by (1 - attacktimer), so the bow holds still when a draw
                    // starts and homes in fully when idle.
                    position += (GetPosition() - position) / 10 * (1 - attacktimer);
                    // One frame before the delay ends, the arrow leaves at speed 9 along
                    // shootvector with the master as owner, damage 0, and a graphic type shifted
                    // by 2 for version 4.
                    if (attackdelay == 1)
                    {
                        ExchikkaliburArrow s = new ExchikkaliburArrow(null, position, shootvector * 9);
                        s.graphictype = (ExchikkaliburWeapon.GraphicType)enemytype;
                        if (version > 0)
                            s.graphictype += 2;
                        s.Init();
                        s.position = position;
                        s.angle = AngleTo(Vector2.Zero, shootvector);
                        s.enemy = master;
                        s.damage = 0;
                    }
                }
                else if (wtype == ExchikkaliburWeapon.WType.Lance)
                {
                    position += (GetPosition() - position) / 10 * (1 - attacktimer); ;
                    if (attackdelay == 0)
                        speed *= MathHelper.Lerp(0.9f, 1, attacktimer);
                }
                else if (wtype == ExchikkaliburWeapon.WType.Axe || wtype == ExchikkaliburWeapon.WType.Sword)
                {
                    // att maps attacktimer from 0..1 onto -1..1; the swing runs while att > 0, the
                    // first half of the attack.
                    float att = attacktimer * 2 - 1;
                    if (att > 0)
                    {
                        Vector2 m;
                        if (wtype == ExchikkaliburWeapon.WType.Axe)
                        {
                            speed = Vector2.Zero;
                            // The axe's angle offset runs from -3·direction at att 1 to
                            // 1.2·direction as att nears 0. The radius is 500 - 200·attacktimer,
                            // or 600 - 200·attacktimer on the second swing, when attackdelay is
                            // -1.
                            float f = MathHelper.Lerp(att - 0.4f, 1, att) * -3 * direction;
                            if (attackdelay < 0)
                                m = AngleToVector(f + AngleTo(Vector2.Zero, shootvector)) * (600 - 200 * attacktimer);
                            else
                                m = AngleToVector(f + AngleTo(Vector2.Zero, shootvector)) * (500 - 200 * attacktimer);
                            position += (GetPosition() + m - position) / 5;
                        }
                        else
                        {//sword
                            // The sword sweeps from -direction to +direction rad around the aim,
                            // and its reach peaks at 400 when att is 0.5, against 200 at either
                            // end.
                            float f = (att - 0.5f) * -2 * direction;
                            m = AngleToVector(f + AngleTo(Vector2.Zero, shootvector)) * (200 + 200 * (float)Math.Sin(att * Math.PI));
                            if (attacktimer == 1)
                                speed = Vector2.Zero;
                            else
                                speed = (GetPosition() + m - position) / 8;
                            // Facing is taken 80% from shootvector, so the blade points mostly
                            // along the aim while it sweeps.
                            m = Vector2.Lerp(m, shootvector, 0.8f);
                        }
                        // The angle turns a fifth of the wrapped difference each frame.
                        angle += MathHelper.WrapAngle(AngleTo(Vector2.Zero, m) - angle) / 5;
                    }
                    else
                    {
                        // In the second half att is shifted to 0..1, so the return pull grows as
                        // the timer runs out.
                        att++;
                        position += (GetPosition() - position) / 10 * (1 - att);
                        speed *= MathHelper.Lerp(0.9f, 1, attacktimer);
                    }
                }
                else if (wtype == ExchikkaliburWeapon.WType.Pike)
                {
                    // One frame into a pike attack a thin red warning laser is traced from the
                    // current position in steps of 4·speed until it leaves the level.
                    if (attackdelay == 59)
                    {
                        Vector2 end = position;
                        while (OnLevel(end, 0))
                        {
                            ParticleSp p = new ParticleSp(ParticleSpType.Laser);
                            p.position = end;
                            p.deletetime = 40;
                            p.endparticle = false;
                            p.particlepercent = 0;
                            p.customlasercolor = true;
                            p.laserwidth = 0.5f;
                            p.minlaserwidth = 0.5f;

                            p.colortarget = new Color(1f, 0, 0, 1);
                            end += speed * 4;
                            p.position2 = end;
                        }
                    }
                    // attacktimer stays at 1 for the pike during its delay, so this runs once, one
                    // frame before the delay ends. The pike then moves step by step along speed
                    // until it leaves the level in that single frame, drawing laser segments and
                    // checking player hits at each step.
                    if (attacktimer == 1 && attackdelay == 1)
                    {
                        Sound.Play("shing", 0.7f, 1);
                        Sound.Play("ninja", 0.7f, 1);
                        ShakeScreen(20, 10);
                        for (int a = 0; a < 20; a++)
                        {
                            Color c = new Color(1, (float)rand.NextDouble(), (float)rand.NextDouble());
                            new Particle(position + AngleToVector(angle) * RandUnit() * 60, AngleToVector(angle + RandUnit() / 2) * (float)rand.NextDouble() * -6, 2, 2f, 0, Color.White, c, 0, rand.Next(10, 30));
                        }
                        while (OnLevel(position, 0))
                        {
                            ParticleSp p = new ParticleSp(ParticleSpType.Laser);
                            p.position = position;
                            p.deletetime = 20;
                            p.endparticle = false;
                            p.particlepercent = 0;
                            p.customlasercolor = true;
                            p.laserwidth = 3f;
                            p.colortarget = new Color(1f, 0, 0, 1);

                            position += (GetPosition() - position) / 10 * (1 - attacktimer);
                            speed *= MathHelper.Lerp(0.9f, 1, attacktimer);
                            position += speed;
                            CollisionRadiusPlayer(position, 10, 10, master);
                            p.position2 = position;
                        }
                    }
                    else
                    {
                        position += (GetPosition() - position) / 10 * (1 - attacktimer); ;
                        speed *= MathHelper.Lerp(0.8f, 1, attacktimer);
                    }
                }
                float old = attacktimer;

                // During the delay the timer drains by only (1/40)/60 a frame; after it, the timer
                // drains by 1/40, so the attack lasts 40 frames, and it is clamped at 0.
                if (attackdelay > 0)
                {
                    if (wtype != ExchikkaliburWeapon.WType.Pike)//when pike attacks, attacktimer needs to stay in sync with attackdelay
                        attacktimer -= (1 / 40f) / 60;
                    attackdelay--;
                }
                else
                {
                    attacktimer -= 1 / 40f;
                    if (attacktimer < 0)
                        attacktimer = 0;
                }
                // When the timer falls past 0.5, the axe slams. The first slam, with attackdelay
                // 0, sets -1 and restarts the timer for a second swing; the second slam sets it
                // back to 0. Either way the shing is armed again.
                if (old > 0.5f && attacktimer <= 0.5f)
                {//axe slams back down again
                    if (wtype == ExchikkaliburWeapon.WType.Axe)
                    {
                        ShakeScreen(20, 10);
                        Sound.Play("crash", 1, 0, true, position);
                        if (attackdelay == 0)
                        {
                            attackdelay = -1;
                            attacktimer = 1;
                        }
                        else if (attackdelay == -1)
                            attackdelay = 0;
                        madesound = false;
                    }
                }
                if (master is Exchikkalibur) {
                    // With an Exchikkalibur master the weapon drifts toward the master's heading.
                    // The weight is (1 - attacktimer)^4·0.02, so it is 0.00125 at timer 0.5 and
                    // 0.02 when idle.
                    angle += MathHelper.WrapAngle(AngleTo(Vector2.Zero, (master as Exchikkalibur).speedraw) - angle) * (float)Math.Pow(1 - attacktimer, 4) * 0.02f;
                }
                // While the blade is live, hits are checked at five points 20 apart along the
                // angle, from -20 to 60.
                if (attacktimer >= 0.5f && attackdelay <= 0 && wtype != ExchikkaliburWeapon.WType.Bow)
                    for (int a = -1; a <= 3; a++)
                    {
                        CollisionRadiusPlayer(position + AngleToVector(angle) * a * 20, 10, 10, master);
                        if ((frame + a + 10) % 2 == 0 || wtype == ExchikkaliburWeapon.WType.Axe)
                        {
                            float ang = angle;
                            if (wtype == ExchikkaliburWeapon.WType.Sword || wtype == ExchikkaliburWeapon.WType.Axe)
                                ang += (float)Math.PI / 2;
                            Color c = Color.White;
                            if (version > 0)
                                c = Color.Yellow;
                            new Particle(position + RotateVectorAroundPoint(new Vector2(RandUnit() * 30, RandUnit() * 10) + AngleToVector(angle) * a * 20, Vector2.Zero, angle), Vector2.Zero, 5, 1f, 0, c,
                                Color.Red, 0, 20, new Vector2(1, 0), new Vector2(1, 1), ang, 3);
                        }
                    }
                collisionoffset[1] = AngleToVector(angle) * 40;
                collisionoffset[2] = AngleToVector(angle) * -40;
                collisionoffset[3] = AngleToVector(angle) * 20;
                collisionoffset[4] = AngleToVector(angle) * -20;
                Vector2 oldspeed = speed;
                // During the delay, lance and pike speed is cut to a twentieth for base.Update
                // only and then restored, so their launch velocity is still there when the delay
                // ends.
                if (attackdelay > 0)
                {
                    if (wtype == ExchikkaliburWeapon.WType.Lance || wtype == ExchikkaliburWeapon.WType.Pike)
                        speed /= 20;
                }
                base.Update();
                speed = oldspeed;
            }

            public Vector2 GetPosition()
            {
                // The point circles an ellipse of 100 by 40 around the master, with its phase
                // taken from frame and type. attacktimer shrinks it to the master itself.
                Vector2 movecircle = AngleToVector(-(float)frame / (30 + type * 3) + MathHelper.ToRadians(90)) * new Vector2(100, 40);
                movecircle = master.position + movecircle * (1 - attacktimer);
                if (master is Exchikkalibur)
                    movecircle += new Vector2(0, -90);
                if (Randomized)
                    movecircle += masteroffset;

                Vector2 nextpos = movecircle;
                // A version-4 weapon, or a plain type 0 lance outside the database, blends in a
                // second target in missions. That target circles at 236 (0.8·295) around a point
                // that swings between the master and the screen centre, clamped to 295 from the
                // screen edges.
                if (version > 0 || (version <= 0 && wtype == ExchikkaliburWeapon.WType.Lance && enemytype == 0 && !inDatabase))
                {
                    if (gamemode == Main.GameMode.Mission)
                    {
                        float distance = 295f;
                        Vector2 stayinarea = Vector2.Lerp(master.position, new Vector2(playwidth / 2 + camera, playheight / 2), (float)Math.Sin(frame / 130f) * 0.5f + 0.5f);
                        stayinarea.X = MathHelper.Clamp(stayinarea.X, distance + camera, playwidth - distance + camera);
                        stayinarea.Y = MathHelper.Clamp(stayinarea.Y, distance, playheight - distance);
                        nextpos = stayinarea + AngleToVector(frame / 80f) * distance * 0.8f;
                    }
                }

                // The blend weight is sin(frame/75) mapped to 0..1.
                movecircle = Vector2.Lerp(movecircle, nextpos, (float)Math.Sin(frame / 75f) * 0.5f + 0.5f);
                if (gamemode != GameMode.Mission)
                {
                    // Outside missions the nearest wrapped copy of the target is chosen from the
                    // horizontal neighbours, and from the vertical ones too when loopvertically is
                    // set.
                    float shortest = DistanceSq(position, movecircle);//wrap around the level
                    for (int y = -1; y <= 1; y++)
                        if (y == 0 || loopvertically)
                            for (int x = -1; x <= 1; x++)
                            {
                                Vector2 newpos = movecircle + new Vector2(x * playwidth, y * playheight);
                                float dist = DistanceSq(position, newpos);
                                if (dist < shortest)
                                {
                                    movecircle = newpos;
                                    shortest = dist;
                                }
                            }
                }
                return movecircle;
            }
            public void Attack()
            {
                // A call is ignored while an attack is still running.
                if (attacktimer > 0)
                    return;
                attackdelay = 40;
                if (wtype == ExchikkaliburWeapon.WType.Pike)
                {
                    Sound.Play("ninja", 0.7f, 1);
                    Sound.Play("shine", 1, 1);
                    Sound.Play("shine", 1, 1);
                    // The pike's delay is brickheight instead of 40.
                    attackdelay = brickheight;
                }
                else
                    Sound.Play("ninja", 0.7f, 1);
                madesound = false;
                if (gamemode == GameMode.Mission)
                    angle = AngleTo(position, GetNearestPlayer(position));
                shootvector = AngleToVector(angle);
                attacktimer = 1;
                if (wtype != ExchikkaliburWeapon.WType.Bow)
                {
                    speed = shootvector * 30;
                    direction = Math.Sign(shootvector.X);
                    // The random jump in frame changes the phase that GetPosition uses for the
                    // orbit.
                    frame += rand.Next(0, 600);
                }
            }
            public override void Delete()
            {
                base.Delete();
            }
            /// <summary>
            /// Drawing happens only in DrawSpecial.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // t picks the weapon sprite. For the bow it follows the delay: clamp(9 -
                // attackdelay·8/40, 1, 4) gives 1 at 40, 3 at 30 and 4 from 20 down, then 5 once
                // the delay is over.
                int t;
                if (wtype == ExchikkaliburWeapon.WType.Lance)
                    t = 7;
                else if (wtype == ExchikkaliburWeapon.WType.Sword)
                    t = 9;
                else if (wtype == ExchikkaliburWeapon.WType.Axe)
                    t = 6;
                else if (wtype == ExchikkaliburWeapon.WType.Pike)
                    t = 8;
                else//bow
                    if (attackdelay <= 0)
                    t = 5;
                else
                    t = (int)MathHelper.Clamp(9 - attackdelay * 8f / 40, 1, 4);
                ExchikkaliburWeapon.GraphicType g;
                if (version > 0)
                    g = enemytype > 0 ? ExchikkaliburWeapon.GraphicType.DarkGold : ExchikkaliburWeapon.GraphicType.Shadow;
                else
                    g = enemytype > 0 ? ExchikkaliburWeapon.GraphicType.Gold : ExchikkaliburWeapon.GraphicType.Normal;
                if (g == ExchikkaliburWeapon.GraphicType.Normal || g == ExchikkaliburWeapon.GraphicType.Fire)
                    if (targetsizeoverride > 0 && !inDatabase && gamemode == GameMode.Mission)
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        DrawTarget(spriteBatch, this, position, false);
                        spriteBatch.End();
                    }
                // Outside missions three copies are drawn one playwidth apart so a weapon near the
                // edge shows on both sides. The pike always draws with timer 1 and a fixed trail.
                // The last value grows to 1 over the first 40 frames.
                for (int a = -1; a <= 1; a++)
                    if (gamemode != GameMode.Mission || a == 0)
                        ExchikkaliburWeapon.DrawWeapon(g, spriteBatch, position + new Vector2(playwidth * a, 0), angle, shottexture, cameramatrix, t, wtype == ExchikkaliburWeapon.WType.Pike ? 1 : attacktimer,
                            wtype == ExchikkaliburWeapon.WType.Pike ? AngleToVector(angle) * -65 : -speed * 5,
                            Color.Red, frame, 1, Math.Min((float)frame / 40, 1), true);
            }
        }
    }
}
