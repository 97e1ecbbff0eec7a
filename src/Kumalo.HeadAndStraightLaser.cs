/*
 * Drives the Kumalo boss fight. The body part tints and layers its sprite, supplies the shared
 * laser colours and halves damage while rolling. KumaloHead runs its own state machine in Update:
 * a timed intro, then a Normal state that picks a straight or sweep attack, and per-attack frame
 * timers that spawn shots, pickups and recoil before returning to Normal. During the charge of a
 * straight laser the head creates one new KumaloLaserStraight every frame. Each beam traces itself
 * inside its constructor by calling Update and marks itself for deletion in that same call.
 * Kumalo.GetColor feeds both the eye glow and the beam particles, so an attack's warning glow
 * matches its beam.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Linq;
using System.Linq;
using System.Runtime.Serialization.Json;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Kumalo : Enemy
        {
            /// <summary>
            /// Attack states for the body. KumaloHead declares its own private enum with the same
            /// members, so values of the two types cannot be mixed.
            /// </summary>
            enum Action
            {
                Normal,
                LaserStraight,
                LaserSweep,
                SpawnKonsoob,
                Spin
            }

            /// <summary>
            /// picframe is split into a column (4 per row), a row (6 rows per texture) and a
            /// texture index. For example, picframe 30 gives column 2, row 1 (30/4 = 7, 7 % 6 = 1)
            /// and texture 1, with each cell 256x170.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                int picframe = (int)animtable[animation, 0] + (int)animframe;
                int cframe = picframe % 4;
                int rframe = (picframe / 4) % 6;
                int texnum = picframe / 4 / 6;
                SpriteEffects spriteEffects = SpriteEffects.None;
                if (direction > 0)
                    spriteEffects = SpriteEffects.FlipHorizontally;
                // For animation 7 the mirroring toggles on alternate half-steps of animframe: at
                // 1.2, (int)(2.4) = 2 is even so the flip is inverted; at 1.7, 3 is odd so it is
                // not.
                if (animation == 7 && ((int)(animframe * 2) % 2) == 0)
                {
                    spriteEffects = spriteEffects ^ SpriteEffects.FlipHorizontally;
                }
                Color c;
                // Upgraded versions tint by subtype and version 0 uses a single pale yellow. The
                // alpha comes from GetColorChangeAlpha in every case.
                if (version > 0)
                {
                    if(newtype == 0)
                    {
                        c = new Color(0.9f, 0, 1, GetColorChangeAlpha());
                    }
                    else if (newtype == 1)
                    {
                        c = new Color(0f, 1f, 0.4f, GetColorChangeAlpha());
                    }
                    else
                    {
                        c = new Color(1, 0f, 0, GetColorChangeAlpha());
                    }
                }
                else
                    c = new Color(1, 1f, 0.5f, GetColorChangeAlpha());
                // The upgraded red subtype gets an additive glow pass under the normal sprite
                // unless switchlava is set. It needs its own Begin/End pair because the blend mode
                // differs from the main pass.
                if(version > 0 && newtype == 2 && !switchlava)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    Main.enemyEffect.Begin();
                    Main.enemyEffect.CurrentTechnique.Passes[0].Begin();
                    // f starts at (frame/40) % 0.5 and steps by 0.5, so two copies are drawn that
                    // grow and fade as f rises. At frame 30, f = 0.25 and 0.75, giving scales of
                    // 1.125 and 1.375 and red values of 0.75 and 0.25.
                    for (float f = (frame / 40f) % 0.5f; f < 1f; f += 0.5f)
                    {
                        DrawBasic(spriteBatch, tex[texnum], position, new Rectangle(cframe * 256, rframe * 170, 256, 170), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * new Vector2(1 + f / 2f), new Color(1f * (1 - f), 0.5f - f, 0f, 0), spriteEffects);
                    }
                    Main.enemyEffect.CurrentTechnique.Passes[0].End();
                    Main.enemyEffect.End();
                    spriteBatch.End();
                    // Tentacle glow only in Shiny mode. Each tentacle particle's blend mode and
                    // colour are changed for these draws and then set back, so later drawing of
                    // the same particle is unaffected.
                    if (Main.GetGraphicMode() == GraphicMode.Shiny)
                    {
                        for (int i = 0; i < tentacles.Length; i++)
                        {
                            tentacles[i].particle.blendmode = SpriteBlendMode.Additive;
                            for (float f = (frame / 40f) % 0.5f; f < 1f; f += 0.5f)
                            {
                                // Alpha is min(f*10, 1), so a layer is only partly transparent
                                // while f is below 0.1.
                                tentacles[i].particle.color = new Color(1f * (1 - f), 0.5f - f, 0, Math.Min(f * 10, 1));
                                // The offset sways sideways by a sine whose amplitude is 40*f, and
                                // it rises by 20*f, so the outer layer drifts furthest.
                                tentacles[i].particle.Draw(Main.effect3d, cameramatrix, spriteBatch, new Vector2((float)Math.Sin(f * 2 + frame / 30f + i * 2) * 40 * f, f * -20f));
                            }
                            tentacles[i].particle.blendmode = SpriteBlendMode.AlphaBlend;
                            tentacles[i].particle.color = new Color(254, 255, 255);
                        }
                    }
                }
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                Main.enemyEffectH.Begin();
                Main.enemyEffectH.CurrentTechnique.Passes[0].Begin();
                // The scale stretches in while spawning: spawnframe 0 gives (0, 8), 10 gives (0.5,
                // 4.5) and 20 gives (1, 1).
                DrawBasic(spriteBatch, tex[texnum], position, new Rectangle(cframe * 256, rframe * 170, 256, 170), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), c, spriteEffects);
                Main.enemyEffectH.CurrentTechnique.Passes[0].End();
                Main.enemyEffectH.End();
                spriteBatch.End();
            }

            /// <summary>
            /// Version 0 uses green for sweeps and magenta for straight lasers. Upgraded subtype 2
            /// uses orange and red; any other upgraded subtype uses yellow and light blue.
            /// </summary>
            public static Color GetColor(bool isSweepingLaser, int version, int subtype)
            {
                if(version == 0)
                {
                    if (isSweepingLaser)
                        return new Color(0f, 1f, 0f);
                    else
                        return new Color(1f, 0f, 1f);
                }
                if (subtype == 2)
                {
                    if (isSweepingLaser)
                        return new Color(1, 0.5f, 0);
                    else
                        return new Color(1f, 0f, 0f);
                }
                if (isSweepingLaser)
                    return new Color(1f, 1f, 0f);
                else
                    return new Color(0f, 0.7f, 1);
            }

            /// <summary>
            /// f steps down from 1 by 0.1 for about ten layers, spawning two particles per layer:
            /// one at the eye offset, mirrored by direction, and one above the centre. Layers near
            /// f = 1 are larger and live longer (5 + 50*f frames).
            /// </summary>
            void EyeGlow(Color c)
            {
                for (float f = 1; f > 0; f -= 0.1f)
                {
                    new Particle(position + new Vector2(35 * direction, -25), Vector2.Zero, 2, 4 + f * 8, 4 + f * 8, Color.White, c, 0, (int)(5 + 50 * f), new Vector2(0, 0), new Vector2(1, 1 - f));
                    new Particle(position + new Vector2(0, -32), Vector2.Zero, 2, 4 + f * 8, 4 + f * 8, Color.White, c, 0, (int)(5 + 50 * f), new Vector2(0, 0), new Vector2(1, 1 - f));
                }
            }

            /// <summary>
            /// normal is normalized first so the random jitter of a third of a unit bends each of
            /// the 20 sparks by a similar amount. Each spark is rotated to match its own velocity.
            /// </summary>
            void FirstLaserShot(Color c, Vector2 normal)
            {
                normal.Normalize();
                for (int k = 0; k < 20; k++)
                {
                    Vector2 t = normal + AngleToVector(RandAngle()) / 3;
                    var ang = AngleTo(Vector2.Zero, t);
                    new Particle(position + new Vector2(35 * direction, -25), t * 4, 2, 4, 4, Color.White, c, 0, rand.Next(10, 30), Vector2.One, new Vector2(1, 0), ang);
                }
            }

            /// <summary>
            /// While the "buzzsawroll" collision info is positive, integer division halves incoming
            /// damage, rounding down (7 becomes 3).
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                if (CheckCollisionInfo("buzzsawroll") > 0)
                    damage /= 2;
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }
            
        }

        public class KumaloHead : Enemy
        {
            /// <summary>
            /// Only slot 3 is loaded; Draw reads every frame from it.
            /// </summary>
            Texture2D[] tex;
            int animation;
            float animframe;
            Action action;
            /// <summary>
            /// Counts frames inside the current attack and is reset to 0 whenever the head returns
            /// to Normal.
            /// </summary>
            int actiontimer;
            /// <summary>
            /// Counts started attacks; subtype 2 uses its parity to alternate between the two
            /// attacks.
            /// </summary>
            int attacknum;
            int newtype;
            /// <summary>
            /// Each row is {first frame, frame count}. A negative count plays the row backwards, so
            /// row 5 shows frames 19, 18, 17 and so on; Update and Draw both read the sign.
            /// </summary>
            float[,] animtable = new float[,] { { 0, 4 }, { 4, 6 }, { 10, 5 }, { 15, 5 }, { 20, 4 }, { 19, -5 } };
            int timebetweenattacks;
            /// <summary>
            /// Aim and facing in radians. Draw rotates the sprite by it and the attacks fire along
            /// it.
            /// </summary>
            float angle;
            /// <summary>
            /// Eases from 0 toward 1 after the intro and scales the drawing jitter.
            /// </summary>
            float shakepercent;
            public KumaloHead(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                position = spawnposition;
                newtype = subtype;
                version = GetUpgradeVersion(nextversion);
                direction = 1;
                tex = new Texture2D[5];
                tex[3] = Content.Load<Texture2D>("bosses/kumalo4");

                processoffscreen = true;
                action = Action.Normal;
                animation = 0;
                animframe = 0;
                collisionradius[0] = 30;
                huechange = true;
                hitpoints = 500;
                // Subtype 2 is tougher. On the MiasmaMonster-s level it also removes type-0
                // special objects whose rect Y is 33.
                if(newtype == 2)
                {
                    hitpoints = 800;
                    bosscombothresholddrain = 0.1f;
                    bosscombothreshold = 0.9f;
                    if(IsLevel(mission, "MiasmaMonster-s"))
                    {
                        for(int k = 0; k < specialobjects.Count(); k++)
                        {
                            if(specialobjects[k].type == 0 && specialobjects[k].rect.Y == 33)
                            {
                                RemoveMetalGround(k);
                            }
                        }
                    }
                }
                else
                {
                    bosscombothresholddrain = 0.1f;
                    bosscombothreshold = 0.9f;
                }
                actiontimer = 0;
                spikeimmune = true;
                acidimmune = true;
                lavaimmune = true;
                lavapillarimmune = true;
                attacknum = 0;
                noaura = true;
                // Starts invincible; Update clears this at intro frame 200.
                invincible = true;
                isBoss = true;
                Init();
                // Init runs before the head joins enemies. layer puts it at the front of the list
                // instead of the end.
                if (layer)
                    enemies.Insert(0, this);
                else
                    enemies.Add(this);
            }

            public override void Spawning()
            {
                // Skips any spawn sequence by clearing the flag at once.
                spawning = false;
            }

            public override void DeSpawning()
            {
                // Looks for any living Kumalo body or head to decide between a partial and a final
                // despawn.
                var kumalo = from p in enemies
                                where(p is Kumalo || p is KumaloHead) && !p.dead
                                select p;
                // Partial despawn: a short despawn timer, a flash, a health pickup with an
                // extended timer, and at least 300 invincibility frames for the player.
                if(kumalo.Count() > 0)
                {
                    bossdespawntimer = 80;
                    // version is forced to 0 only for the BossDespawning call and then restored,
                    // because draw colours and laser colours also read it.
                    var sv = version;
                    version = 0;
                    BossDespawning();
                    version = sv;
                    ScreenFlash(1, brickheight);
                    spawning = false;
                    new Items.HealthPickup(position, 20).timer += 6000;
                    if(player.invincibilityframes < 300)
                        player.invincibilityframes = 300;
                }
                else
                {
                    BossDespawning();
                    // On the final despawn, tall type-3 acid objects shrink by lavaheight. The
                    // size check stops Height going negative.
                    foreach (var op in specialobjectsacid)
                    {
                        if (op.type == 3 && op.rect.Height >= lavaheight)
                            op.rect.Height -= lavaheight;
                    }
                }
            }

            public override void Init()
            {
                base.Init();
            }

            public override void Update()
            {
                //Visuals
                if(frame % 10 == 0)
                {
                    Color color;
                    if(newtype == 0)
                    {
                        color = new Color(255, 255, 50);
                    }
                    else if (newtype == 1)
                    {
                        color = new Color(50, 150, 255);
                    }
                    else
                    {
                        color = new Color(255, 50, 50);
                    }
                    new ParticleIthirandh(position + AngleToVector(RandAngle()) * 20, 0.5f, 0.5f, 1, true, rand.Next(brickheight, 120), color, true, SpriteBlendMode.Additive);
                }
                // Red subtype with lava: below 3/4 health the lava moves 1 unit every 3 frames
                // toward a cap of half the play height, or 3/4 below half health. With playheight
                // 600 and under half health, unflipped lava stops at waterlevel 150.
                if(this.hitpoints < hitpointmax * 3 / 4 && frame % 3 == 0 && waterIsLava && newtype == 2)
                {
                    int max = playheight / 2;
                    if (this.hitpoints < hitpointmax / 2)
                        max = playheight * 3 / 4;
                    int lavachange = 1;
                    if (IsWaterFlippedVertically())
                        waterlevel = MathHelper.Clamp(waterlevel + lavachange, 0, max);
                    else
                        waterlevel = MathHelper.Clamp(waterlevel - lavachange, playheight - max, playheight);
                }

                // Intro timeline: the animation changes at frame 120, and at 200 the head aims at
                // the nearest player, becomes damageable and creates its health bar.
                if(frame < 210)
                {
                    if(frame == 120)
                    {
                        animation = 1;
                        animframe = 0;
                    }
                    if(frame == 200)
                    {
                        alwaysflashred = true;
                        angle = AngleTo(position, GetNearestPlayer(position));
                        animation = 3;
                        animframe = 0;
                        invincible = false;
                        if(newtype == 0)
                            CreateHealthBar("Kumalo " + Font.Greek(4) + " Yellow", false, 0);
                        else if(newtype == 1)
                            CreateHealthBar("Kumalo " + Font.Greek(4) + " Blue", false, 1);
                        else if(newtype == 2)
                            CreateHealthBar("Kumalo " + Font.Greek(4) + " Red", false, 0);
                    }
                }
                else
                {
                    // Each frame closes 1/40 of the remaining gap: 0, 0.025, about 0.049, and so
                    // on.
                    shakepercent += (1 - shakepercent) / 40;
                    #region Decide when to use attack
                    if(this.action == Action.Normal)
                    {
                        timebetweenattacks++;
                        // For subtype 2 the counter is floored at brickheight, so its wait is
                        // shorter by that many frames.
                        if (newtype == 2 && timebetweenattacks < brickheight)
                            timebetweenattacks = brickheight;
                        // After 180 idle frames there is a 1-in-10 chance each frame to start an
                        // attack.
                        if(timebetweenattacks > 180 && rand.Next(0, 10) == 0)
                        {
                            timebetweenattacks = 0;
                            var sign = Math.Sign(player.position.X - position.X);
                            // && binds tighter than ||. Subtype 1 always fires straight, subtype 2
                            // fires straight on even attack counts and sweeps on odd ones, and
                            // subtype 0 always sweeps.
                            if (newtype == 1 || newtype == 2 && attacknum % 2 == 0)
                            {
                                if (sign != 0)
                                direction = sign;
                                action = Action.LaserStraight;
                                EyeGlow(Kumalo.GetColor(false, version, newtype));
                                Sound.Play("shine", 1, 0.5f);
                                angle = AngleTo(position, GetNearestPlayer(position));
                            }
                            else
                            {
                                action = Action.LaserSweep;
                                EyeGlow(Kumalo.GetColor(true, version, newtype));
                                Sound.Play("shine", 1, 0.2f);
                                animation = 5;
                                animframe = 0;
                            }
                            actiontimer = 0;
                            attacknum++;
                        }
                    }
                    #endregion
                    #region usage of attack
                    // While set, the steering block below is skipped so the head keeps its aim and
                    // its own speed handling for the attack.
                    bool exceptionAcAngle = false;
                    // Red straight laser: brakes until frame 100 and charges at 40. From 41 to 100
                    // a beam fires each frame, 9 units longer each time (frame 70 gives 270),
                    // jittered by up to 0.1 rad. The last beam is exact and explodes.
                    if(action == Action.LaserStraight && newtype == 2)
                    {
                        exceptionAcAngle = true;
                        actiontimer++;
                        if (actiontimer < 100)
                        speed *= 0.5f;
                        if (actiontimer == 40)
                        {
                            Sound.Play("konthetlaser", 1, -0.5f);
                        }
                        if (actiontimer > 40 && actiontimer <= 100)
                        {
                            if (actiontimer % 3 == 0)
                            {
                                Sound.Play("laser5", 0.3f, RandUnit() * 0.5f);
                            }
                            float jAngle = RandUnit() * 0.1f;
                            if (actiontimer == 100)
                                jAngle = 0;
                            KumaloLaserStraight k = new KumaloLaserStraight(position + AngleToVector(angle) * 20, AngleToVector(angle + jAngle), actiontimer - 40, (actiontimer - 40) * 9, newtype, this);
                            if (actiontimer == 100)
                            {
                                k.Explode();
                                for(int i = 0; i < 20; i++)
                                {
                                    new FluffNapalm(position, AngleToVector(RandAngle()) * RandUnit() * 5, rand.Next(300, 600), this);
                                }
                                new Items.WeaponPickup(position, 9, maxammo / 8).timer += 450;
                                Sound.Play("explode2", 1, -0.5f);
                                // Recoil pushes the head 6 units per frame away from the aim; the
                                // 0.95 damping then slows it until the attack ends at 180.
                                speed = AngleToVector(angle) * -6;
                                animation = 5;
                                animframe = 0;
                            }
                        }
                        if (actiontimer > 100)
                        {
                            speed *= 0.95f;
                        }
                        if (actiontimer >= 180)
                        {
                            animation = 3;
                            animframe = 0;
                            action = Action.Normal;
                            actiontimer = 0;
                        }
                    }
                    else if (action == Action.LaserSweep && newtype == 2)
                    {
                        exceptionAcAngle = true;
                        actiontimer++;
                        if (actiontimer < 40)
                            speed *= 0.5f;
                        if (actiontimer == 40 || actiontimer == 80 || actiontimer == 120)
                        {
                            float j = 0;
                            if (actiontimer == 120)
                                j = 1;
                            if (actiontimer == 80)
                                j = -1;
                            new KumaloGasCloud(position, AngleToVector(angle + j * MathHelper.ToRadians(120)) * 1.5f, 400, 200, this);
                            new KumaloGasCloud(position, AngleToVector(angle + j * MathHelper.ToRadians(120)) * -1.5f, 400, 100, this);
                            Sound.Play("decompression", 1, 1, true, position);
                            // Only the first volley adds the particle burst, the pickup and the
                            // recoil.
                            if (actiontimer == 40)
                            {
                                for (int i = 0; i < 50; i++)
                                {
                                    new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 5, 4, 2, 3, Color.White, Color.Lerp(new Color(1, (float)rand.NextDouble(), (float)rand.NextDouble(), 0), new Color(0, 255, 0, 0), (float)rand.NextDouble()), RandUnit() * 10, rand.Next(40, 90));
                                }
                                Sound.Play("explode2", 1, 0.5f);
                                new Items.MiscPickup(position, 8, 50);
                                speed = AngleToVector(angle) * -6;
                            }
                        }
                        if(actiontimer > 40)
                        {
                            speed *= 0.95f;
                        }
                        if (actiontimer >= 150)
                        {
                            animation = 3;
                            animframe = 0;
                            action = Action.Normal;
                            actiontimer = 0;
                        }
                    }
                    else if(action == Action.LaserSweep)
                    {
                        actiontimer++;
                        if (actiontimer > brickheight && actiontimer < 120 && actiontimer % 3 == 0)
                        {
                            new KumaloExplodingShot(position, AngleToVector(RandAngle())* ((float)rand.NextDouble() + 1) * 3, this);
                        }
                        if(actiontimer == 120)
                            new Items.WeaponPickup(position, 2, maxammo / 8);
                        if (actiontimer > 180)
                        {
                            animation = 3;
                            animframe = 0;
                            action = Action.Normal;
                            actiontimer = 0;
                        }
                    }
                    else if(action == Action.LaserStraight)
                    {
                        exceptionAcAngle = true;
                        actiontimer++;
                        if (actiontimer < 100)
                            speed *= 0.5f;
                        if (actiontimer == 40)
                        {
                            Sound.Play("konthetlaser", 1, -0.5f);
                        }
                        if (actiontimer > 40 && actiontimer < 100)
                        {
                            if (actiontimer % 3 == 0)
                            {
                                Sound.Play("laser5", 0.3f, RandUnit() * 0.5f);
                            }
                            new KumaloLaserStraight(position + AngleToVector(angle) * 20, AngleToVector(angle), (actiontimer - 40) / 5, 0, newtype, this);
                        }
                        // At frame 100 the beam shatters: five fragments start up to 200 units
                        // along it, with random angles and speeds of 2 to 10, and one more flies
                        // straight on from 220 units at speed 7.
                        if (actiontimer == 100)
                        {
                            new Items.WeaponPickup(position, 9, maxammo / 10);
                            Sound.Play("explode2", 1, -0.5f);
                            speed = AngleToVector(angle) * -6;
                            for(int k = 0; k < 5; k++)
                            {
                                new KumaloLaserStraightBroken(position + AngleToVector(angle) * (float)rand.Next(0, 200), AngleToVector(angle + RandUnit() * MathHelper.ToRadians(90)) * ((float)rand.NextDouble() * 8 + 2), this);
                            }
                            new KumaloLaserStraightBroken(position + AngleToVector(angle) * 220, AngleToVector(angle) * 7, this);
                            animation = 5;
                            animframe = 0;
                        }
                        if (actiontimer > 100)
                        {
                            speed *= 0.95f;
                        }
                        if (actiontimer >= 180)
                        {
                            animation = 3;
                            animframe = 0;
                            action = Action.Normal;
                            actiontimer = 0;
                        }
                    }
                    #endregion
                    // In animations 3 and 4 the velocity blends 10% per frame toward speed 2 aimed
                    // at the nearest player. angle then turns 1/20 of the wrapped difference
                    // toward the travel direction, so it turns the short way across ±π; in other
                    // animations speed halves toward zero.
                    if (!exceptionAcAngle)
                    {
                        if (this.animation == 4 || this.animation == 3)
                        {
                            this.speed = Vector2.Lerp(this.speed, AngleToVector(AngleTo(position, GetNearestPlayer(position))) * 2, 0.1f);
                            angle += MathHelper.WrapAngle(AngleTo(Vector2.Zero, speed) - angle) / 20;
                        }
                        else
                        {
                            this.speed = Vector2.Lerp(this.speed, Vector2.Zero, 0.5f);
                        }
                    }
                    KeepOnScreen(-10);
                    // The vertical position is clamped after KeepOnScreen, between 60 and
                    // playheight - brickheight.
                    this.position.Y = MathHelper.Clamp(position.Y, 60, playheight - brickheight);
                }
                // Animation 1 advances at 0.2 per frame, so its 6 frames last 30 frames; the rest
                // advance at 1/3, so the 5-frame row 3 lasts 15.
                if (animation == 1)
                    animframe += 0.2f;
                else
                    animframe += 1 / 3f;
                // Abs lets the reversed row 5 end after five steps. The chains are 1→2, 3→4 and
                // 5→2; rows 0, 2 and 4 loop on themselves.
                if(animframe >= Math.Abs(animtable[animation, 1]))
                {
                    animframe = 0;
                    if(animation == 1)
                    {
                        animation = 2;
                    }
                    else if(animation == 3)
                    {
                        animation = 4;
                    }
                    else if(animation == 5)
                    {
                        animation = 2;
                    }
                }
                // Contact check with the player at radius 30, matching collisionradius.
                CollisionRadiusPlayer(position, 30, 1, this);
                base.Update();
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // Reversed rows count down from their start frame, so row 5 at animframe 3 shows
                // frame 16.
                int picframe;
                if (animtable[animation, 1] > 0)
                    picframe = (int)animtable[animation, 0] + (int)animframe;
                else
                    picframe = (int)animtable[animation, 0] - (int)animframe;
                // Cells are 100x100, 10 per row, starting at y 712. Frame 23 reads from (300,
                // 912).
                int cframe = picframe % 10;
                int rframe = picframe / 10;
                Color c;
                if(newtype == 0)
                {
                    c = new Color(0.9f, 0, 1, GetColorChangeAlpha());
                }
                else if (newtype == 1)
                {
                    c = new Color(0f, 1f, 0.4f, GetColorChangeAlpha());
                }
                else
                {
                    c = new Color(1, 0f, 0, GetColorChangeAlpha());
                }
                // Two sines at different rates jitter the drawing by up to 2 units per axis,
                // scaled by shakepercent.
                Vector2 shake = new Vector2((float)(Math.Sin(frame * 4)) * 2, (float)(Math.Sin(frame * 5) * 2)) * shakepercent;
                DrawBasic(spriteBatch, tex[3], position + shake, new Rectangle(cframe * 100, rframe * 100 + 712, 100, 100), angle, Vector2.One, c, SpriteEffects.FlipHorizontally);
            }
            void EyeGlow(Color c)
            {
                // The blue subtype pushes its glow 20 units out along the aim.
                float extradist = 0;
                if (newtype == 1)
                {
                    extradist = 20;
                }
                for (float f = 1; f > 0; f -= 0.1f)
                {
                    new Particle(position + AngleToVector(angle) * extradist, Vector2.Zero, 2, 4 + f * 8, 4 + f * 8, Color.White, c, 0, (int)(5 + 50 * f), new Vector2(0, 0), new Vector2(1, 1 - f));
                }
            }

            private enum Action
            {
                Normal,
                LaserStraight,
                LaserSweep,
                SpawnKonsoob,
                Spin
            }
        }
        

        #region Laser Shots
        /// <summary>
        /// A single-frame beam: the constructor runs Update, which traces the beam, spawns its
        /// particles and marks it deleted.
        /// </summary>
        public class KumaloLaserStraight : EnemyShot
        {
            int timer;
            Vector2 normal;
            /// <summary>
            /// Public because after construction it holds the distance actually traced, which
            /// Explode walks.
            /// </summary>
            public int length;
            int subtype;
            public KumaloLaserStraight(Vector2 position, Vector2 normal, int frame, int length, int subtype, Enemy owner)
            {
                this.position = position;
                this.normal = normal;
                this.normal.Normalize();
                this.owner = owner;
                this.length = length;
                this.subtype = subtype;
                timer = frame;
                Init();
                Update();
            }

            public override void Update()
            {
                // Muzzle spark jittered around the beam direction.
                var np = normal + AngleToVector(RandAngle()) / 3;
                var ang = AngleTo(Vector2.Zero, np);
                new Particle(this.position, np * 4, 2, 4, 4, Color.White, new Color(255, 0, 255), 0, rand.Next(10, 30), Vector2.One, new Vector2(1, 0), ang);

                int limit = length;
                int d = 0;
                int d2 = 0;
                Vector2 normalRight = RotateVectorAroundPoint(normal, Vector2.Zero, (float)Math.PI / 2);
                ang = AngleTo(Vector2.Zero, normal);
                // The beam is walked in 5-unit steps up to length. Terrain only stops it after the
                // first 100 units, and subtype 2 ignores terrain entirely.
                while (d < limit && (!TerrainCheckCamera(position + normal * d) || d < 100 || subtype == 2))
                {
                    d += 5;
                    d2++;
                    // Every 4th step, which is every 20 units, a player hit check of radius 15
                    // runs at that point.
                    if (d2 % 4 == 0)
                    {
                        CollisionRadiusPlayer(position + normal * d, 15, 10, owner);
                    }
                    // Every 7th step, shifted by timer, adds a particle offset across the beam by
                    // a sine. Its amplitude grows as d/10 up to 10, and the shift by timer makes
                    // successive beams ripple.
                    if ((d2 + timer) % 7 == 0)
                    {
                        new Particle(position + normal * d + normalRight * (float)Math.Sin(d / 20f - timer / 3f) * (Math.Min(d / 10f, 10)), normalRight * RandUnit() * 2, 5, 0.4f, 0.6f, Color.White, Kumalo.GetColor(false, owner.version, subtype), 0, 10, new Vector2(1, 0.5f), new Vector2(1, 0), ang).draw = true;
                        if (rand.Next(0, 10) == 0)
                        {
                            new Particle(position + normal * d, Vector2.Zero, 3, 0.6f, 0, Color.White, Kumalo.GetColor(false, owner.version, subtype), 0, 30).acceleration = new Vector2(0, -0.3f + RandUnit() * 0.15f);
                        }
                    }
                }
                // An end burst where terrain stopped the beam; subtype 2 always gets one at its
                // far end.
                if(TerrainCheckCamera(position + normal * d) || subtype == 2)
                {
                    new ParticleFireExplosion(position + normal * d, AngleToVector(RandAngle()) * 3, 15, 0.5f, 1.5f, Kumalo.GetColor(false, owner.version, subtype), new Color(0f, 1f, 0f), Color.White, false);
                }
                this.length = d;
                base.Update();
                delete = true;
            }

            /// <summary>
            /// Called right after construction, so it uses the traced length. Every 10 units,
            /// points passing OnLevel spawn a volcano with halved, reversed gravity and a small
            /// random sideways drift.
            /// </summary>
            public void Explode()
            {
                FreezeForFrames(5);
                Sound.Play("explode2");
                Sound.Play("flame");
                Sound.Play("konthetlaser", 1, 1);
                BigExplosion(position, 30, 0, 0.5f, Color.Red);
                ShakeScreen(10, 5);
                normal.Normalize();
                for (int j = 0; j < length; j += 10)
                {
                    if(OnLevel(position + normal * j, 20))
                    {
                        var hv = new HoagallVolcano(position + normal * j, owner);
                        hv.gravity *= -0.5f;
                        hv.speed.X = RandUnit();
                        hv.speed.Y = 1 + RandUnit() / 8;
                        new ParticleFireExplosion(hv.position, Vector2.Zero, rand.Next(10, brickheight), 0.7f + RandUnit() * 0.4f, 4 + RandUnit(), Color.Red, new Color(0f, 1f, 0f), Color.White, false);
                    }
                }
            }

            /// <summary>
            /// Empty: the beam is seen only through the particles spawned in Update.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {

            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {

            }
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                base.Reflect(newshottype, reflectpoint);
            }
        }

        public partial class KumaloLaserStraightBroken : EnemyShot
        {
            int timer;

            /// <summary>
            /// Stores the start point, velocity and owner and zeroes timer before Init.
            /// </summary>
            public KumaloLaserStraightBroken(Vector2 position, Vector2 Speed, Enemy owner)
            {
                this.position = position;
                this.speed = Speed;
                this.owner = owner;
                timer = 0;
                Init();
            }
        }
        #endregion
    }
}
