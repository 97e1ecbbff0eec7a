/*
 * Player-fired projectile types, built on a shared shot base, driven by the static game state in
 * Main (Main.player, Main.enemies, Main.enemyshots, Main.playershots). One helper picks the
 * nearest eligible enemy collision points within a range, and another evaporates shots in sunny,
 * dry weather once they have travelled far enough. The derived shots each override Init, Update,
 * SetShotDelay, Collision or Draw. Several of them push a tag onto Main.collisioninfo just before
 * calling Main.CollisionRadiusEnemy, and the reflector reads Main.collidedid right after that
 * call. Two classes only create another object (an enemy shot or a friendly minion) and flag
 * themselves for deletion in the same Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System.Windows;
using Microsoft.Xna.Framework.Audio;
using System.Media;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class PlayerShot
        {
            public static bool playedsound = false;
            /// <summary>
            /// Returns num points relative to position: the nearest eligible enemy collision points
            /// within maxdistance, or the matching entry of defaults where too few are found. The
            /// returned array is the caller's defaults array, changed in place, so defaults must
            /// hold at least num entries. Slots stay sorted by squared distance with the farthest
            /// at index 0 and the nearest at index num-1.
            /// </summary>
            public static Microsoft.Xna.Framework.Vector2[] AimRemoteAtEnemy(Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Vector2[] defaults, float maxdistance, int num, bool normalizepositions)
            {
                Microsoft.Xna.Framework.Vector2[] coordinates = defaults;
                float[] actualdistance = new float[num];
                for (int i = 0; i < num; i++)
                {
                    // Slots start at the squared range so a candidate counts only if it is closer
                    // than maxdistance. All comparisons are made on squared distances to match
                    // this.
                    actualdistance[i] = maxdistance * maxdistance;
                    // defaults are offsets. Making them absolute here means an unfilled slot comes
                    // back unchanged after the subtraction at the end.
                    coordinates[i] += position;
                }
                float pointdistsq;
                foreach (Enemy enemy in Main.enemies)
                {
                    // An enemy adds one candidate per collision offset point, so a large enemy can
                    // fill several slots.
                    for (int j = 0; j < enemy.collisionoffset.Count<Microsoft.Xna.Framework.Vector2>(); j++)
                    {
                        // Eligible targets must be hostile, damageable, fully spawned and not
                        // flagged to ignore homing. They must also lie horizontally within [0,
                        // screenwidth) and not be the enemy the player is controlling.
                        if (!enemy.invincible && !enemy.shadowmetal && (!enemy.spawning && (!enemy.isFriendly && enemy.isEnemy)) && enemy.position.X >= 0f && enemy.position.X < (float)Main.screenwidth && Main.player.enemycontrolling != enemy && !enemy.ignoreHoming && !enemy.donothing)
                        {
                            pointdistsq = Math.Abs(Main.DistanceSq(enemy.position + enemy.collisionoffset[j], position));
                            // Slot 0 always holds the farthest kept distance, so a candidate only
                            // needs to beat it to be kept. It then overwrites that slot.
                            if (pointdistsq < actualdistance[0])
                            {
                                actualdistance[0] = pointdistsq;
                                coordinates[0] = enemy.position + enemy.collisionoffset[j];
                                // A single bubble pass moves the new value toward the end past
                                // every larger one. Example with num 3 and all slots at 10000:
                                // inserting 400 gives [10000,10000,400], then 900 gives
                                // [10000,900,400], then 100 gives [900,400,100].
                                for (int k = 0; k < num - 1; k++)
                                {
                                    if (actualdistance[k] < actualdistance[k + 1])
                                    {
                                        float distanceorg = actualdistance[k];
                                        Microsoft.Xna.Framework.Vector2 positionorg = coordinates[k];
                                        coordinates[k] = coordinates[k + 1];
                                        actualdistance[k] = actualdistance[k + 1];
                                        actualdistance[k + 1] = distanceorg;
                                        coordinates[k + 1] = positionorg;
                                    }
                                }
                            }
                        }
                    }
                }
                // Converts back to offsets from position. With normalizepositions the caller gets
                // unit directions instead of full offsets.
                for (int i = 0; i < num; i++)
                {
                    coordinates[i] -= position;
                    if (normalizepositions)
                    {
                        coordinates[i].Normalize();
                    }
                }
                return coordinates;
                
            }
            /// <summary>
            /// Evaporates a fired shot (framesuntilshot below -1) that is not underwater and not
            /// already deleted, once its travelled distance passes a threshold in Sunny weather
            /// without Rain.
            /// </summary>
            public void CheckWaveDistance()
            {
                if (Main.IsWeather(WeatherEffect.Sunny) && !Main.IsWeather(WeatherEffect.Rain) && !underwater && framesuntilshot < -1 && !delete)
                {
                    float distance = Main.Distance(positionabsolute, positionabsolutelastframe);
                    // A frame-to-frame move of 300 or more is not added, so a sudden relocation
                    // does not count as travel.
                    if (distance < 300f)
                    {
                        distancetravelled += distance;
                    }
                    // The threshold is redrawn every frame from 250 to 299, because Next(0, 50)
                    // yields 0 to 49. Example: at 270 travelled, 20 of the 50 possible draws
                    // delete the shot on a given frame.
                    if (distancetravelled > 250f && distancetravelled > (float)(250 + Main.rand.Next(0, 50)))
                    {
                        delete = true;
                        for (int i = 0; i < 3; i++)
                        {
                            // Three light-blue puffs with a negative Y acceleration mark the
                            // evaporation.
                            new Particle(position, Main.AngleToVector(Main.RandAngle()) / 2f, 4, 0.4f, 0.6f + Main.RandUnit() * 0.2f, new Color(0.5f, 0.5f, 1f), Color.TransparentWhite, 0f, Main.rand.Next(20, 30))
                            {
                                draw = true,
                                acceleration = new Vector2(0f, -0.06f)
                            };
                        }
                        Sound.Play("sizzle", 0.3f, Main.RandUnit() * 0.2f + 0.1f);
                    }
                }
            }
            /// <summary>
            /// Does nothing for shots that need no extra drawing; Shoryuken overrides it.
            /// </summary>
            public virtual void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
            }
        }
        /// <summary>
        /// Makes a player shot out of an enemy-shot type. Init creates the EnemyShot by reflection
        /// and marks it player-controlled, then flags the wrapper for deletion, so only the created
        /// shot goes on acting.
        /// </summary>
        public class PlayerEnemyShot : PlayerShot
        {
            private Type type;
            /// <summary>
            /// Subtype forwarded to PlayerInit; it stays 0 when the constructor taking no subtype
            /// is used.
            /// </summary>
            private int type2;
            /// <summary>
            /// When set, PlayerInit uses pos instead of a position taken from the player.
            /// </summary>
            private bool overridepos;
            private Vector2 pos;
            public EnemyShot firedshot;
            /// <summary>
            /// Without a spawn position, Init is not run here and framesuntilshot starts at 10.
            /// </summary>
            public PlayerEnemyShot(Type newtype)
            {
                type = newtype;
                framesuntilshot = 10;
            }
            public PlayerEnemyShot(Type newtype, int subtype)
            {
                type = newtype;
                type2 = subtype;
                framesuntilshot = 10;
            }
            /// <summary>
            /// With a spawn position, Init runs at once, so firedshot is ready as soon as the
            /// constructor returns. framesuntilshot is then set to -1.
            /// </summary>
            public PlayerEnemyShot(Type newtype, Vector2 spawnpos)
            {
                type = newtype;
                pos = spawnpos;
                overridepos = true;
                Init();
                framesuntilshot = -1;
            }
            public PlayerEnemyShot(Type newtype, Vector2 spawnpos, int subtype)
            {
                type = newtype;
                type2 = subtype;
                pos = spawnpos;
                overridepos = true;
                Init();
                framesuntilshot = -1;
            }

            public override void Init()
            {
                // Activator.CreateInstance needs a public parameterless constructor on type. The
                // cast throws InvalidCastException if type does not derive from EnemyShot.
                firedshot = (EnemyShot)Activator.CreateInstance(type);
                firedshot.isPlayerControlled = true;
                if (!overridepos)
                {
                    // A Savant fires from position, which comes from a newly created SavantWindow
                    // when createWindow is set. That position is passed through Main.Loop only if
                    // the window does not delete itself offscreen.
                    if (Main.player is Savant)
                    {
                        if (createWindow)
                        {
                            var window = new SavantWindow(Main.player as Savant, Main.player.weapon[Main.player.currentweapon]);
                            window.Init();
                            if (!window.deletewhenoffscreen)
                            {
                                position = Main.Loop(window.position);
                            }
                            else
                            {
                                position = window.position;
                            }
                            
                        }
                        firedshot.PlayerInit(position, MathHelper.ToRadians((float)Main.player.shootangle), type2);
                    }
                    else
                    {
                        // Other characters fire from the hand offset added to the player position,
                        // along the current shoot angle in degrees, which is converted to radians.
                        firedshot.PlayerInit(Main.player.handpos + Main.player.position, MathHelper.ToRadians((float)Main.player.shootangle), type2);
                    }
                }
                else
                {
                    firedshot.PlayerInit(pos, MathHelper.ToRadians((float)Main.player.shootangle), type2);
                }
                // Same shottype + 1 convention that PlayerReflector uses for originalshottypes.
                firedshot.shottypes = new int[]{shottype + 1};
                delete = true;
            }
            public override void Collision(bool isenemy)
            {
            }
        }
        /// <summary>
        /// Short-lived shield at the player that reflects nearby enemy shots during its first 5
        /// updates. It draws a shrinking hexagon until radiuspct falls below 0.5.
        /// </summary>
        public class PlayerReflector:PlayerShot
        {
            /// <summary>
            /// Base radius in world units. Init raises it by 10 for the first reflector.
            /// </summary>
            private  float maxradius = 70f;
            /// <summary>
            /// Starts at 1 and drops by about 1/30 each update, so the shield lasts about 15 to 16
            /// updates.
            /// </summary>
            private float radiuspct = 1f;
            private int frame;
            public bool firstshot;
            /// <summary>
            /// Sets no delay and picks sounds from how many PlayerReflector objects are in
            /// Main.playershots. With none present this one becomes the firstshot, which gets a
            /// larger radius, extra rings and hit effects.
            /// </summary>
            public override void SetShotDelay()
            {
                framesuntilshot = 0;
                int shotnum = 0;
                for (int i = 0; i < Main.playershots.Count<PlayerShot>(); i++)
                {
                    if (Main.playershots[i] is PlayerReflector)
                    {
                        shotnum++;
                    }
                }
                if (shotnum == 0)
                {
                    Sound.Play("laser4", 0.7f, 1f);
                    firstshot = true;
                }
                if (shotnum <= 1)
                {
                    for (int i2 = 0; i2 < 2; i2++)
                    {
                        Sound.Play("beep", 1f, 0f);
                    }
                }
                Sound.Play("error", 0.5f, 0.9f + Main.RandUnit() * 0.1f);
            }
            public override void Init()
            {
                // noairdifference is set for the player here, in Init, before anything else in it
                // runs.
                Main.player.noairdifference = true;
                frame = 0;
                // originalshottypes is set before base.Init and reused later for reflections and
                // reflected shots.
                originalshottypes = new int[]{shottype + 1};
                base.Init();
                if (Main.player is Boki)
                {
                    position = Main.player.positioncenter();
                }
                timeslowimmune = true;
                color = new Color((byte)Main.rand.Next(100, 200), (byte)Main.rand.Next(150, 255), 255);
                // The tag is added right before the radius collision call below.
                Main.collisioninfo.Add("playerreflector:1");
                bool hitEnemy;
                if (firstshot)
                {
                    maxradius += 10f;
                    // The first shot checks radius 95 (80 + 15) with larger numeric arguments.
                    // Later shots check radius 70. Only a DamageRet.HitFull result counts as a
                    // hit.
                    hitEnemy = Main.CollisionRadiusEnemy(position, (int)maxradius + 15, 12, shotid, originalshottypes, false, 5f, Microsoft.Xna.Framework.Vector2.Zero) == DamageRet.HitFull;
                }
                else
                {
                    hitEnemy = Main.CollisionRadiusEnemy(position, (int)maxradius, 3, shotid, originalshottypes, false, 1f, Microsoft.Xna.Framework.Vector2.Zero) == DamageRet.HitFull;
                }
                if (hitEnemy)
                {
                    if (firstshot)
                    {
                        Sound.Play("laser4", 0.8f, 0.3f);
                        Sound.Play("reflect", 0.9f, 0.75f);
                        Main.FreezeForFrames(3);
                        Main.ShakeScreen(10, 4f);
                    }
                    // GetType() == typeof(UwkShot) matches that exact class only, not classes
                    // derived from it.
                    if (Main.collidedid.GetType() == typeof(UwkShot))
                    {
                        // Hitting that shot adds reflector ammo and spawns a reflected shot at its
                        // position with damage 15.
                        Main.player.reflectorammoadd += 5f;
                        CreateReflectShot(Main.collidedid.position, 15);
                        new ParticleGuard(position + (Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 5f), 1f, ParticleGuard.PType.Reflect);
                        Sound.Play("reflect", 0.9f, 0.75f, true, position);
                    }
                }
            }
            /// <summary>
            /// Boki's reflecttime is reset to 5 on every update while the reflector exists.
            /// </summary>
            public override void Update()
            {
                if (Main.player is Boki)
                {
                    Main.player.reflecttime = 5;
                }
                // Reflection, immunity and the animation override happen only while frame is 0 to
                // 4.
                if (frame < 5)
                {
                    if (Main.player is Boki)
                    {
                        Main.player.projectileimmune = true;
                        if (firstshot)
                        {
                            // The first shot plays the shoot animation frame by frame; later shots
                            // hold frame 5.
                            Main.player.frame = (float)frame;
                            Main.player.shootFrame = frame;
                        }
                        else
                        {
                            Main.player.frame = 5f;
                        }
                    }
                    // Reflect range is maxradius, plus 20 for the first shot, giving 100 (80 +
                    // 20).
                    float distance = maxradius;
                    if (firstshot)
                    {
                        distance += 20f;
                    }
                    // Iterating from the end keeps indices valid if shots are removed from the
                    // list during the pass.
                    for (int i = Main.enemyshots.Count - 1; i >= 0; i--)
                    {
                        EnemyShot shot = Main.enemyshots[i];
                        if (!shot.isPlayerControlled && shot.reflectable && !shot.delete && Main.DistanceSq(shot.position, position) < distance * distance)
                        {
                            // Skips shots that are already player-controlled, not reflectable or
                            // deleted.
                            shot.Reflect(originalshottypes, position);
                            // Ammo is added only if Reflect turned the shot into a
                            // player-controlled one. Example: reflectdamage 15 adds 3.
                            if (shot.isPlayerControlled)
                            {
                                Main.player.reflectorammoadd += shot.reflectdamage / 5f;
                            }
                        }
                    }
                    // For Boki, pressing jump while rising ends the shield early and sets
                    // norapidfire.
                    if (Main.input.Jump() == Main.input.push && Main.player.yspeed < 0f && Main.player is Boki)
                    {
                        delete = true;
                        Main.player.norapidfire = true;
                    }
                }
                frame++;
                float segmentangle = 0f;
                // A regular hexagon's side equals its radius, since 2r sin 30° equals r. Example:
                // at r = 70, segmentscale = 70 × 0.68 / 32 ≈ 1.49.
                float segmentscale = 2f * radiuspct * maxradius * (float)Math.Sin(MathHelper.ToRadians(30f));
                float fadespeed = 0.05f;
                segmentscale *= 0.68f;
                segmentscale /= 32f;
                for (int i2 = 0; i2 < 6; i2++)
                {
                    new Particle(position + (Main.AngleToVector(segmentangle) * radiuspct * maxradius), Vector2.Zero, 5, segmentscale, segmentscale, color, Color.TransparentBlack, 0f, 2, new Vector2(fadespeed, 1f), new Vector2(fadespeed, 1f), segmentangle)
                    {
                        draw = true,
                        colorbias = 0.5f
                    };
                    // 1.04719758 rad is 60°, so six segments close the hexagon.
                    segmentangle += 1.04719758f;
                }
                if (firstshot)
                {
                    // The first shot adds rings -6 to 1. Rings -3 to 1 lerp from scale 1 toward 1
                    // + ring/2 as radiuspct shrinks. Example: radiuspct 0.8 gives t = 0.2, so ring
                    // 1 sits at 1.1 times maxradius.
                    for (int ring = -6; ring <= 1; ring++)
                    {
                        segmentangle = 0f;
                        // The lerp amount works out to 1 - radiuspct, which runs from 0 up to
                        // about 0.5 over the shield's life.
                        var mult = MathHelper.Lerp(1f, 1f + ring / 2f, 1 - (radiuspct - 1) - 1f);
                        if (ring <= -4)
                        {
                            // Rings -6 to -4 instead grow outward with frame at 3, 2 and 1 times
                            // frame/50. Example: frame 10 puts ring -6 at 0.6 times maxradius.
                            mult = (-ring - 3) * (frame / 50f);
                        }
                        for (int i4 = 0; i4 < 6; i4++)
                        {
                            segmentscale = 2f * (mult * maxradius) * (float)Math.Sin(MathHelper.ToRadians(30f));
                            // Fade speed goes from 0.15 at full radius to 0 at half radius, and is
                            // tripled for the outward-growing rings.
                            fadespeed = 0.15f * ((radiuspct - 0.5f) * 2f);
                            if (ring <= -4)
                            {
                                fadespeed *= 3f;
                            }
                            segmentscale *= 0.68f;
                            segmentscale /= 32f;
                            new Particle(position + (Main.AngleToVector(segmentangle) * mult * maxradius), Vector2.Zero, 5, segmentscale, segmentscale, color, Color.TransparentBlack, 0f, 2, new Vector2(fadespeed, 1f), new Vector2(fadespeed, 1f), segmentangle)
                            {
                                draw = true
                            };
                            segmentangle += 1.04719758f;
                        }
                    }
                }
                radiuspct -= 0.0333333351f;
                if (radiuspct < 0.5f)
                {
                    delete = true;
                }
            }
            /// <summary>
            /// The position parameter hides the field of the same name. The shot is built with the
            /// spawn-position constructor, so its Init has already run and firedshot is set.
            /// </summary>
            public void CreateReflectShot(Vector2 position, int damage)
            {
                var shot = new PlayerEnemyShot(typeof(LeetheeShot), position).firedshot;
                shot.reflectdamage = damage;
                // Assigns the same array object as originalshottypes; it is not copied.
                shot.shottypes = originalshottypes;
            }
            public override void Collision(bool isenemy)
            {
            }
        }
        /// <summary>
        /// Fires one friendly minion chosen by spawntype: 0, 1 and 2 pick fixed kinds, and any
        /// other value makes a Gertar. Init flags the shot for deletion at once and deals no damage
        /// itself.
        /// </summary>
        public class EnemySpawnShot : PlayerShot
        {
            private int spawntype;
            public EnemySpawnShot(int num)
            {
                spawntype = num;
                framesuntilshot = 10;
                damage = 0;
            }
            /// <summary>
            /// Before spawning, counts living friendly minions other than Virs and Dengrahx. At 40
            /// or more it kills the counted one with the largest frame value, keeping the earlier
            /// index on ties because the test is strict.
            /// </summary>
            public override void Init()
            {
                delete = true;
                // shottype -1 and an empty originalshottypes array are set before base.Init runs
                // for a Savant.
                shottype = -1;
                originalshottypes = new int[0];
                if (Main.player is Savant)
                {
                    base.Init();
                }
                else
                {
                    // Non-Savant characters spawn the minion at the hand, not at a shot position.
                    position = Main.player.position + Main.player.handpos;
                }
                Sound.Play("shot1", 0.8f, 0.5f);
                Sound.Play("laser1", 0.8f, 1f);
                for (int i = 0; i < 5; i++)
                {
                    new Particle(position, Vector2.Zero, 2, (float)Main.rand.NextDouble() * 7f, 0f, Main.HSV((float)Main.rand.NextDouble(), 0.5f, 1f, 1f), Color.Black, (float)Main.rand.Next(-15, 16), Main.rand.Next(10, 50));
                }
                int removeid = 0;
                int frame = 0;
                int minionnum = 0;
                for (int i = 0; i < Main.enemies.Count<Enemy>(); i++)
                {
                    if (Main.enemies[i].isFriendly && !Main.enemies[i].dead && !(Main.enemies[i] is Virs) && !(Main.enemies[i] is Dengrahx))
                    {
                        minionnum++;
                        if (Main.enemies[i].frame > frame)
                        {
                            frame = Main.enemies[i].frame;
                            removeid = i;
                        }
                    }
                }
                if (minionnum >= 40)
                {
                    Main.enemies[removeid].hitpoints = 0;
                    Main.enemies[removeid].Death();
                }
                // The counter cycles 0 to 3, so nextshotid cycles 50 to 53. Example: 3 increments
                // to 4, resets to 0 and gives 50.
                Enemy.nextminionshotid++;
                if (Enemy.nextminionshotid >= 4)
                {
                    Enemy.nextminionshotid = 0;
                }
                int nextshotid = Enemy.nextminionshotid + 50;
                // Enemy.nextversion is reset before each minion constructor call.
                Enemy.nextversion = 0;
                Exchikke exc;
                // Each branch returns after setting up its minion, so exactly one minion is
                // created per Init.
                if (spawntype == 0)
                {
                    exc = new Exchikke(3, 0, position, false);
                    exc.hitpoints *= 2;
                    exc.isFriendly = true;
                    exc.spawnframe = 19;
                    exc.traveltime = 1f;
                    exc.speed = Vector2.Zero;
                    // Launched along the shoot angle with knockback strength 9. graphictarget gets
                    // a third of that vector.
                    exc.knockback = Main.AngleToVector(MathHelper.ToRadians((float)Main.player.shootangle)) * 9f;
                    exc.graphictarget = exc.knockback / 3f;
                    exc.takeFriendlyKnockback = true;
                    exc.vulnerabletoenemyshots = true;
                    exc.minionshotid = nextshotid;
                    return;
                }
                if (spawntype == 1)
                {
                    Waihnt wai = new Waihnt(0, 0, position, false);
                    wai.isFriendly = true;
                    wai.spawnframe = 19;
                    wai.hit = true;
                    wai.speed = Vector2.Zero;
                    wai.knockback = Main.AngleToVector(MathHelper.ToRadians((float)Main.player.shootangle)) * 9f;
                    wai.takeFriendlyKnockback = true;
                    wai.vulnerabletoenemyshots = true;
                    wai.minionshotid = nextshotid;
                    return;
                }
                if (spawntype == 2)
                {
                    Disaro dis = new Disaro(0, 0, position, false);
                    dis.isFriendly = true;
                    dis.spawnframe = 19;
                    dis.hit = true;
                    dis.speed = Vector2.Zero;
                    // This minion's launch angle is jittered by RandUnit() × 10 degrees and its
                    // strength by 7 plus RandUnit().
                    dis.knockback = Main.AngleToVector(MathHelper.ToRadians((float)Main.player.shootangle + Main.RandUnit() * 10f)) * (7f + Main.RandUnit() * 1f);
                    dis.takeFriendlyKnockback = true;
                    dis.vulnerabletoenemyshots = true;
                    dis.minionshotid = nextshotid;
                    return;
                }
                // The fallback Gertar moves by speed rather than knockback. Its speed gets an
                // extra -3 on Y and a popup timer of 300.
                Gertar geldart = new Gertar(2, 0, position, false);
                geldart.isFriendly = true;
                geldart.spawnframe = 19;
                geldart.SetOptionNum(2);
                geldart.spore = true;
                geldart.speed = Main.AngleToVector(MathHelper.ToRadians((float)Main.player.shootangle)) * 9f;
                geldart.speed.Y = geldart.speed.Y - 3f;
                geldart.popuptimer = 300;
                geldart.cannotattachtime = Main.rand.Next(20, 30);
                geldart.takeFriendlyKnockback = true;
                geldart.vulnerabletoenemyshots = true;
                geldart.minionshotid = nextshotid;
            }
            public override void Collision(bool isenemy)
            {
            }
        }
        /// <summary>
        /// Rising uppercut attack. Type 0 burns; any other type freezes and breaks platforms. For
        /// Boki it drives the player's own speed and animation. For other characters the shot moves
        /// itself, and a Savant also draws a fading sprite.
        /// </summary>
        public class Shoryuken:PlayerShot
        {
            /// <summary>
            /// Progress of the attack, raised by about 1/30 per update. It reaches 1 after about 30
            /// updates; a Savant keeps going until 2.
            /// </summary>
            private float percent;
            private int direction;
            private Vector2 handpos;
            private int frame;
            public Texture2D[] enemygraphic;
            private int type;
            /// <summary>
            /// All setup happens here, and Init is empty.
            /// </summary>
            public Shoryuken(int type)
            {
                this.type = type;
                originalshottypes = new int[]{17};
                if (Main.player is Boki)
                {
                    direction = Main.player.direction;
                    // The fist offset from the body centre is 22 units toward the facing side and
                    // 25 up.
                    handpos = new Vector2((float)(direction * 22), -25f);
                    framesuntilshot = 0;
                    if (type == 0)
                    {
                        Main.BigExplosion(Main.player.positioncenter() + handpos, 10, 0.1f, 0.2f, Color.Red);
                    }
                    else
                    {
                        Main.BigExplosion(Main.player.positioncenter() + handpos, 10, 0.1f, 0.2f, Color.Aqua);
                    }
                    Main.player.SetPlayerAnim(30, true);
                    Main.player.onground = false;
                }
                else
                {
                    base.Init();
                    // Aim that is nearly vertical (|x| below 0.2) falls back to the player's
                    // facing; otherwise the sign of the aim's x component is used.
                    float aimx = Main.AngleToVector(angle).X;
                    if (Math.Abs(aimx) < 0.2f)
                    {
                        direction = Main.player.direction;
                    }
                    else
                    {
                        direction = Math.Sign(aimx);
                    }
                }
                Main.ShakeScreen(5, 10f);
                Sound.Play("laser5", 1f, 0f, false, Vector2.Zero);
                timeslowimmune = true;
            }
            public override void SetShotDelay()
            {
                SetCooldown(60f);
            }
            public override void Init()
            {
            }
            public override void Update()
            {
                float yspeedmove = 0f;
                if (Main.player is Boki)
                {
                    // Animation 22 on Boki cancels the attack at once.
                    if (Main.player.animation == 22)
                    {
                        delete = true;
                        return;
                    }
                    Main.player.onground = false;
                    if (Main.player.animation != 31)
                    {
                        Main.player.SetPlayerAnim(30, false);
                    }
                    Main.player.direction = direction;
                    // Speeds fall linearly as percent rises. Example: percent 0.5 gives xspeed 5
                    // and a rise of 8.5 per frame.
                    Main.player.xspeed = (1f - percent) * 10f;
                    Main.player.yspeed = 0f;
                    Main.player.doublejumped = true;
                    Main.player.forcefulljump = true;
                }
                yspeedmove = -(1f - percent) * 17f;
                if (Main.player is Boki)
                {
                    // Boki is lifted only while not touching a ceiling. Terrain destruction below
                    // resets touchingceilingtime, so the climb can carry on through terrain.
                    if (Main.player.touchingceilingtime == 0)
                    {
                        Main.player.yspeed = yspeedmove;
                    }
                }
                else
                {
                    if (percent < 1f)
                    {
                        position.Y += yspeedmove;
                        position.X += (1f - percent) * 12f * (float)direction;
                    }
                    else
                    {
                        // After the rise, a non-Boki shot sinks by percent × 3 per update.
                        position.Y += percent * 3f;
                    }
                }
                percent += 0.0333333351f;
                if (percent >= 1f)
                {
                    // A Savant's shot returns here for percent from 1 to 2, skipping hits and
                    // particles while Draw fades it out. It is deleted at 2.
                    if (Main.player is Savant)
                    {
                        if (percent >= 2f)
                        {
                            delete = true;
                        }
                        return;
                    }
                    else
                    {
                        // Other characters finish at percent 1. The rest of this update still runs
                        // once more.
                        delete = true;
                        if (Main.player is Boki)
                        {
                            Main.player.SetPlayerAnim(32, true);
                            Main.player.yspeed = 0.1f;
                            Main.player.falltime = 15;
                        }
                    }
                }
                if (Main.player.invincibilityframes < 15 && Main.player is Boki)
                {
                    // Keeps Boki invincible for at least 15 frames throughout the attack.
                    Main.player.invincibilityframes = 15;
                }
                Vector2 pos;
                if (Main.player is Boki)
                {
                    pos = Main.player.positioncenter();
                }
                else
                {
                    // A non-Boki hit point sits 20 units behind and below the shot.
                    pos = position + ((new Vector2((float)(-(float)direction), 1f)) * 20f);
                }
                if (type == 0)
                {
                    // The status tag is added right before the radius collision call.
                    Main.collisioninfo.Add("burn:120");
                }
                else
                {
                    Main.collisioninfo.Add("freeze:180");
                }
                // Hits within radius 30. For type 0, BurnVines is called only when that check is
                // not HitFull. Either result triggers the impact feedback.
                if (Main.CollisionRadiusEnemy(pos, 30, 45, shotid, new int[]{shottype + 1}, true, 5f, new Vector2(direction * 0.5f, -1f)) == DamageRet.HitFull || (type == 0 && Main.BurnVines(pos, 40f)))
                {
                    Main.BigExplosion(Main.player.positioncenter() + handpos, 10, 0.1f, 0.7f, Color.Red);
                    Main.FreezeForFrames(5);
                    Sound.Play("explode2", 1f, 0f, false, Vector2.Zero);
                    Main.ShakeScreen(10, 15f);
                }
                // Terrain is carved on frames 0, 5, 10 and so on.
                if (frame % 5 == 0 && Main.DestroyTerrainCircle(pos, 50, 10f, 5) > 0)
                {
                    if (Main.player is Boki)
                    {
                        Main.player.touchingceilingtime = 0;
                    }
                    if (type == 0)
                    {
                        Main.BigExplosion(Main.player.positioncenter() + handpos, 10, 0.1f, 0.3f, Color.Red);
                    }
                    else
                    {
                        Main.BigExplosion(Main.player.positioncenter() + handpos, 10, 0.1f, 0.3f, Color.Aqua);
                    }
                    Sound.Play("explode2", 0.3f, 0f, false, Vector2.Zero);
                    Main.ShakeScreen(10, 8f);
                }
                if (type == 1)
                {
                    Main.DestroyPlatforms(40f, pos, 1, true);
                }
                // Particle velocity points opposite to the movement and is then jittered by up to
                // ±2.5 on each axis.
                Vector2 particlespeed;
                if (Main.player is Boki)
                {
                    particlespeed.X = -Main.player.xspeed * direction;
                }
                else
                {
                    particlespeed.X = (1f - percent) * -8f * direction;
                }
                particlespeed.Y = -yspeedmove;
                particlespeed.X += 5f * ((float)Main.rand.NextDouble() - 0.5f);
                particlespeed.Y += 5f * ((float)Main.rand.NextDouble() - 0.5f);
                // Boki skips particles on frames 0 and 1. Only a Savant can get the 10-particle
                // burst on frame 0.
                if (frame > 1 || Main.player is Savant)
                {
                    if (type == 0 || Particle.fireColor || Particle.iceColor)
                    {
                        ParticleSp particle;
                        // The single puff uses water whenever iceColor is set. The streaks in the
                        // loop below use water only when iceColor is set and fireColor is not.
                        if (Particle.iceColor)
                        {
                            particle = new ParticleSp(ParticleSpType.Water);
                        }
                        else
                        {
                            particle = new ParticleSp(ParticleSpType.Fire);
                        }
                        if (Main.player is Boki)
                        {
                            particle.position = Main.player.positioncenter() + Main.RotateVectorAroundPoint(handpos, Vector2.Zero, Main.player.angledraw * -Main.player.direction);
                        }
                        else
                        {
                            particle.position = position;
                        }
                        particle.speed = particlespeed / 4f;
                        particle.wrap = true;
                        particle.scale = Vector2.One * (float)Main.rand.NextDouble();
                        int shrinktime = Main.rand.Next(20, 40);
                        particle.scaleadd = new Vector2(-0.75f / shrinktime, -0.75f / shrinktime);
                        if (Particle.fireColor)
                        {
                            particle.scale *= 4f;
                            particle.scaleadd *= 2f;
                        }
                        particle.angle = Main.RandAngle();
                        particle.deletetime = 1;
                        int burstcount = 1;
                        if (frame == 0)
                        {
                            burstcount = 10;
                        }
                        for (int i = 0; i < burstcount; i++)
                        {
                            if (Particle.iceColor && !Particle.fireColor)
                            {
                                particle = new ParticleSp(ParticleSpType.Water);
                            }
                            else
                            {
                                particle = new ParticleSp(ParticleSpType.Fire);
                            }
                            if (Main.player is Boki)
                            {
                                particle.position = Main.player.positioncenter() + Main.RotateVectorAroundPoint(handpos, Vector2.Zero, Main.player.angledraw * -Main.player.direction);
                            }
                            else
                            {
                                particle.position = position;
                            }
                            // Streaks follow the particle velocity. Their angular spread narrows
                            // to zero as percent nears 1, and their speed is 3 to 6.
                            particle.speed = Main.AngleToVector(Main.AngleTo(Vector2.Zero, particlespeed) + Main.RandUnit() * (1f - percent)) * (((float)Main.rand.NextDouble() + 1f) * 3f);
                            particle.wrap = true;
                            particle.scale = new Vector2(1f, 1f);
                            shrinktime = Main.rand.Next(20, 40);
                            particle.scaleadd = new Vector2(0f, -1f / shrinktime);
                            particle.angle = Main.AngleTo(Vector2.Zero, particle.speed);
                            particle.deletetime = Main.rand.Next(1, 30);
                            if (Particle.fireColor || Particle.iceColor)
                            {
                                particle.scale *= 2f;
                                particle.scaleadd *= 1.5f;
                            }
                        }
                    }
                    else
                    {
                        Vector2 sparkpos;
                        if (Main.player is Boki)
                        {
                            sparkpos = Main.player.positioncenter() + Main.RotateVectorAroundPoint(handpos, Vector2.Zero, Main.player.angledraw * -Main.player.direction);
                        }
                        else
                        {
                            sparkpos = position;
                        }
                        // Sparks get a random green channel with full blue, ranging from blue to
                        // cyan.
                        Color particlecolor = new Color((byte)0, (byte)Main.rand.Next(0, 256), (byte)255, (byte)255);
                        new Particle(sparkpos, particlespeed, 0, 1f, 0f, Color.White, particlecolor, 30f, Main.rand.Next(20, 25));
                        new Particle(sparkpos, Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 7f, 2, 0.9f, 0f, Color.White, particlecolor, -30f, Main.rand.Next(30, 45));
                    }
                }
                frame++;
            }
            public override void Collision(bool isenemy)
            {
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                // Only a Savant's shot draws. Alpha fades from 1 to 0 while percent goes from 1 to
                // 2, and the sprite frame steps from 40 to 51.
                if (Main.player is Savant)
                {
                    float alphapct = Microsoft.Xna.Framework.MathHelper.Clamp(percent - 1f, 0f, 1f);
                    int spriteframe = (int)(40f + 11f * alphapct);
                    Main.enemyEffectF.Parameters["alpha"].SetValue(1f - alphapct);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                    Main.enemyEffectF.Begin();
                    Main.enemyEffectF.CurrentTechnique.Passes[0].Begin();
                    // Draws copies one screen-width (divided by zoom) to each side, except in
                    // Mission mode, so the sprite shows across horizontal wrap.
                    for (int i = -1; i <= 1; i++)
                    {
                        if (i == 0 || Main.gamemode != GameMode.Mission)
                        {
                            // The sheet is 10 cells wide, each 96 wide and 95 tall, starting 1
                            // pixel down. Example: frame 45 is read at x 480, y 381.
                            spriteBatch.Draw(enemygraphic[3], position + new Vector2((float)i * Main.screenwidth / Main.camerazoom - 20 * direction, 20f), new Rectangle?(new Rectangle(spriteframe % 10 * 96, (spriteframe / 10) * 95 + 1, 96, 94)), Color.White, 0f, new Vector2(96f, 96f) / 2f, 1f, (direction > 0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0f);
                        }
                    }
                    Main.enemyEffectF.CurrentTechnique.Passes[0].End();
                    Main.enemyEffectF.End();
                    spriteBatch.End();
                    // Resets alpha to 1 so later draws with this effect are not faded.
                    Main.enemyEffectF.Parameters["alpha"].SetValue(1);
                }
            }
        }
        public partial class AstralBlade:PlayerShot
        {
            private AstralBlade.SwordType attacktype;
            private float deletetimer = -1f;
            private float time;
            private Vector2 offset;
            private bool firstframe = true;
            private Vector2 lastposition;
            private float length;
            private int behindcharacter;
            private ParticleSp particle;
            private int frame;
            private int direction;
            private float speed = 1f;
            private List<Vector2> dashslicepositions;
            private int dashslicetime;
            private int power;
            private int poweroverride;
            private int numhits;
            private bool combo;
            /// <summary>
            /// Set only by the player constructor; the enemy constructor sets arikan instead.
            /// </summary>
            private Player player;
            public ArikanS arikan;
            private int laserexplodetimer = -1;
            private Vector2 laserexplodepos;
            private float laserangle;
            public bool nomoveduringdash;
            /// <summary>
            /// Left empty, so this blade sets no shot delay.
            /// </summary>
            public override void SetShotDelay()
            {
            }
            /// <summary>
            /// The player-owned blade uses shottype 19 and sets norapidfire on that player before
            /// Init(typeoverride, poweroverride) runs.
            /// </summary>
            public AstralBlade(Player Player, AstralBlade.SwordTypeOverride typeoverride, int poweroverride)
            {
                shottype = 19;
                originalshottypes = new int[]{19};
                ownedbyenemy = false;
                player = Player;
                player.norapidfire = true;

                Init(typeoverride, poweroverride);
            }
            /// <summary>
            /// The enemy-owned blade records its ArikanS owner and sets no shottype before running
            /// the same Init.
            /// </summary>
            public AstralBlade(ArikanS enemy, AstralBlade.SwordTypeOverride typeoverride, int poweroverride)
            {
                ownedbyenemy = true;
                arikan = enemy;

                Init(typeoverride, poweroverride);
            }
            
        }
    }
}
