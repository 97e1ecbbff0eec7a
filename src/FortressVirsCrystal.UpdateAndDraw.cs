using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class FortressVirsCrystal : Enemy
        {
            public override void Update()
            {
                if (inDatabase)
                {
                    shatterpercent -= 1f / 30f;
                    if (shatterpercent < 0f)
                    {
                        shatterpercent = 0f;
                    }
                }
                // num2 is the stage that current health calls for: 1 by default, 2 below 3/8 of
                // max hitpoints and 3 below 2/8. The stage only changes at the check further down,
                // where num2 is compared with stage.
                int num2 = 1;
                if ((float)hitpoints < (float)hitpointmax * 3f / 8f)
                {
                    num2++;
                }
                if ((float)hitpoints < (float)hitpointmax * 2f / 8f)
                {
                    num2++;
                }
                if (laserpercent > 0f)
                {
                    // i = -1, 0 and 1 are the left split beam, the main beam and the right split
                    // beam. Version 0 draws only the main beam when not splitting and only the two
                    // side beams while splitting. Higher versions always draw the two side beams,
                    // never the main one.
                    for (int i = -1; i < 2; i++)
                    {
                        if (version > 0)
                        {
                            if (i == 0)
                            {
                                continue;
                            }
                        }
                        else if ((i != 0 && lasersplitpercent == 0f) || (i == 0 && lasersplitpercent != 0f))
                        {
                            continue;
                        }
                        float num4;
                        Color color;
                        if (i == 0)
                        {
                            num4 = laserangle;
                            color = Color.Red;
                        }
                        else
                        {
                            color = new Color(0, 255, 0);
                            // num3 eases 0 to 1 and back to 0 over one full split cycle (cos
                            // curve). The side beams therefore leave the main angle, swing to
                            // their split angles and return by the time lasersplitpercent reaches
                            // 1.
                            float num3 = (float)Math.Cos((double)(lasersplitpercent * (float)Math.PI * 2f)) * -0.5f + 0.5f;
                            float num5 = MathHelper.WrapAngle(laserangle);
                            if (version > 0)
                            {
                                // From version 1 up, the side beams are spread ±π/7 from the main
                                // angle, so they stay apart even outside a split.
                                num5 += (float)i * ((float)Math.PI / 7f);
                            }
                            // Split target angle: straight up (-π/2) for i = -1, straight down
                            // (+π/2) for i = 1, each tilted by the random lasersplitangle (range
                            // -1..1) scaled by 0.8 and by a fixed ∓0.4.
                            float num6 = -(float)Math.PI / 2f + (float)Math.PI * (float)i + lasersplitangle * 0.8f - (float)i * 0.4f;
                            num4 = MathHelper.Lerp(num5, num6, num3);
                        }
                        Vector2 vector = position;
                        Vector2 vector2 = AngleToVector(num4);
                        Vector2 vector3 = vector;
                        // The beam is stepped one unit at a time, up to 300 units at full charge,
                        // until it meets terrain. Impact sparks appear at the hit point, and the
                        // loop breaks there.
                        for (int j = 0; (float)j < laserpercent * 300f; j++)
                        {
                            if (!TerrainCheckCamera(vector3))
                            {
                                // Player damage is tested only every 10th step and only once the
                                // beam is at least 90% charged, so a growing beam is harmless.
                                if (j % 10 == 0 && laserpercent >= 0.9f)
                                {
                                    CollisionRadiusPlayer(vector3, 5, 10f, this);
                                }
                                vector3 += vector2;
                                continue;
                            }
                            float radians = num4 + (float)Math.PI + RandUnit() * 0.7f;
                            new Particle(vector3 + AngleToVector(radians) * 3f, AngleToVector(radians) * (float)(2 + stage), 5, 0.5f, 1f, Color.White, color, 0f, 20, new Vector2(1f, 0.3f), new Vector2(1f, 0f), radians);
                            break;
                        }
                        if (frame % 6 == 0)
                        {
                            // Volume is the louder of the beam tip's proximity and half the
                            // proximity of the boss itself.
                            float num7 = Math.Max(Sound.GetVolumeMultPlayerProximity(vector3, 100f, 300f), Sound.GetVolumeMultPlayerProximity(vector, 100f, 300f) / 2f);
                            if (num7 > 0f)
                            {
                                Sound.Play("drill", num7, 1f + (float)i * 0.2f, true, vector);
                            }
                        }
                        if (frame % 3 == 0)
                        {
                            ParticleSp particleSp;
                            // Chance of a plasma-wind beam rises with stage (stage/4 per draw) and
                            // is halved during a split.
                            if ((float)rand.Next(0, 4) < (float)stage * ((lasersplitpercent > 0f) ? 0.5f : 1f))
                            {
                                particleSp = new ParticleSp(ParticleSpType.PlasmaWind);
                                // The G and B channels are swapped while inverting, so this is not
                                // a plain colour inverse.
                                particleSp.colortarget = new Color((byte)(255 - color.R), (byte)(255 - color.B), (byte)(255 - color.G));
                                particleSp.laserwidth /= 2f;
                                particleSp.squareparticles = true;
                            }
                            else
                            {
                                particleSp = new ParticleSp(ParticleSpType.Laser);
                                particleSp.colortarget = color;
                            }
                            particleSp.position = vector;
                            particleSp.position2 = vector3;
                            particleSp.wrap = false;
                            particleSp.deletetime = 1;
                            particleSp.laserwidth *= 1.5f + (float)stage;
                            particleSp.customlasercolor = true;
                        }
                        else
                        {
                            for (int k = -1; k <= 1; k += 2)
                            {
                                ParticleSp particleSp2 = new ParticleSp(ParticleSpType.Laser);
                                particleSp2.colortarget = Color.White;
                                Vector2 vector4 = AngleToVector(num4 + (float)k * ((float)Math.PI / 2f)) * 10f;
                                particleSp2.position = vector;
                                particleSp2.position2 = vector3 + vector4;
                                particleSp2.wrap = false;
                                particleSp2.deletetime = 1;
                                particleSp2.deletespeed = 0.3333333f;
                                particleSp2.laserwidth = 4f;
                                particleSp2.noflash = true;
                                particleSp2.customlasercolor = true;
                            }
                        }
                    }
                    // Sweep speed per frame in radians: laserdirection times (1.1 + 0.5·stage) /
                    // 100. At stage 2 that is 0.021. The sweep is frozen during a split and eased
                    // in by lasermovemult.
                    float num8 = (float)laserdirection * (1.1f + (float)stage * 0.5f) / 100f;
                    if (lasersplitpercent == 0f)
                    {
                        laserangle += num8 * lasermovemult;
                    }
                    bool flag = false;
                    // The split countdown runs only while the beam points within 60° of straight
                    // up, or once a split has begun.
                    if (Math.Abs(MathHelper.WrapAngle(laserangle - (0f - (float)Math.PI / 2f))) < (float)Math.PI / 3f || lasersplitpercent > 0f)
                    {
                        // One split takes about 340 frames of countdown at stage 0 and 200 at
                        // stage 3.
                        timebeforelasersplit -= 1f / MathHelper.Lerp(340f, 200f, (float)stage / 3f);
                        if (timebeforelasersplit < 0f && lasersplitpercent == 0f)
                        {
                            lasersplitangle = RandUnit();
                            flag = true;
                            new Particle(position, Vector2.Zero, 1, 5f, 10f, GetDistortionColor(0f), Color.Black, 2f, 20);
                            new Particle(position, Vector2.Zero, 1, 5f, 10f, GetDistortionColor((float)Math.PI), Color.Black, -2f, 20);
                            Sound.Play("teleport");
                        }
                        if (flag || lasersplitpercent > 0f)
                        {
                            if (frame % 3 == 0)
                            {
                                Sound.Play("drill", (1f - lasersplitpercent) * 0.8f, 1f - lasersplitpercent * 4f);
                            }
                            // A split lasts 600/(1 + 0.4·stage) frames, e.g. 600 frames at stage 0
                            // and about 273 at stage 3.
                            lasersplitpercent += (1f + (float)stage * 0.4f) / 600f;
                            // When a split ends, it reverses the sweep, restarts the countdown,
                            // resets movement easing and drops a weapon with half of maxammo.
                            if (lasersplitpercent >= 1f)
                            {
                                timebeforelasersplit = 1f;
                                lasersplitpercent = 0f;
                                laserdirection = -laserdirection;
                                lasermovemult = 0f;
                                new Particle(position, Vector2.Zero, 1, 5f, 10f, GetDistortionColor((float)Math.PI / -2f, 0.5f), Color.Black, -2f, 20);
                                BigExplosion(position, 20, 0.1f, 0.2f, Color.Purple);
                                ShakeScreen(30, 5f);
                                new Items.WeaponPickup(position, 9, maxammo / 2, false);
                                Sound.Play("gravity");
                            }
                        }
                    }
                    // Stage advances are held back during a split so the guard spawn and the reset
                    // of timebeforelasersplit do not interrupt a beam that is splitting.
                    if (num2 > stage && lasersplitpercent == 0f)
                    {
                        if (num2 == 1)
                        {
                            // The first move from stage 0 to 1 restarts frame, and with it the
                            // 1200-frame damage ramp in Damage.
                            frame = 0;
                        }
                        if (num2 > 1)
                        {
                            Vector2 vector5 = AngleToVector(RandAngle());
                            vector5.X *= 8f;
                            vector5.Y *= 8f;
                            if (version > 0)
                            {
                                // nextversion is set before the Konthet is built so the guard
                                // picks its upgrade level from it.
                                nextversion = 3;
                            }
                            else
                            {
                                nextversion = 0;
                            }
                            Konthet konthet = new Konthet(1, 0, position, false);
                            konthet.type = 27;
                            konthet.SetEnemyToProtect(this);
                            konthet.spawnspeed = vector5;
                            konthet.healthchance = 0;
                            konthet.ammochance = 0;
                            konthet.shadowmetal = true;
                            konthet.immunetostomp = true;
                            konthet.willdropweapon = false;
                            konthet.processoffscreen = true;
                        }
                        // The split countdown is kept at 0.3 or more so a split cannot start right
                        // after a stage change.
                        if (timebeforelasersplit < 0.3f)
                        {
                            timebeforelasersplit = 0.3f;
                        }
                        lasermovemult = 0f;
                        stage = num2;
                        BigExplosion(position, 50, 0f, 1f, Color.Red);
                        Sound.Play("lasercharge", 0.7f, 1f);
                        float num9 = RandAngle();
                        for (int l = 0; l < 40; l++)
                        {
                            Vector2 vector6 = AngleToVector(MathHelper.ToRadians((float)l * 360f / 40f) + num9) * 300f;
                            new Particle(position + vector6, -vector6 / 60f, 5, 2f, 2f, Color.White, Color.Red, 0f, brickheight, new Vector2(1f, 0.2f), new Vector2(1f, 0f), AngleTo(Vector2.Zero, vector6));
                        }
                    }
                }
                // From version 1 up, side lasers fire every 180 frames in 4 + stage evenly spaced
                // directions. Only directions with a non-negative Y (on screen, downward) actually
                // fire.
                if (lasersplitpercent == 0f && version > 0 && frame % 180 == 0 && laserpercent > 0f)
                {
                    float num10 = RandAngle();
                    int num11 = 4 + stage;
                    for (int m = 0; m < num11; m++)
                    {
                        float num12 = (float)Math.PI * 2f * (float)m / (float)num11 + num10;
                        if (AngleToVector(num12).Y >= 0f)
                        {
                            new KrijylLaser(position, num12, 500f, 80, 10, this);
                        }
                    }
                    Sound.Play("laser4", 0.8f, 0f, true, position);
                    Sound.Play("laser4", 0.8f, -1f, true, position);
                }
                if (frame % 3 == 0)
                {
                    ParticleSp particleSp = new ParticleSp(ParticleSpType.PlasmaWind);
                    particleSp.position = position;
                    particleSp.position2 = position;
                    particleSp.speed = AngleToVector(RandAngle()) * new Vector2(30f, 60f) / 30f;
                    particleSp.deletetime = 30;
                    particleSp.endparticle = false;
                    particleSp.customlasercolor = true;
                    particleSp.colortarget = new Color(0f, 1f, 1f);
                    particleSp = new ParticleSp(ParticleSpType.PlasmaWind);
                    particleSp.position = position + new Vector2(RandUnit() * 20f, 0f);
                    particleSp.position2 = particleSp.position;
                    int num14 = rand.Next(30, 40);
                    particleSp.speed = new Vector2(0f, 200f / (float)num14);
                    if (frame % 6 == 0)
                    {
                        particleSp.speed.Y *= -1f;
                    }
                    particleSp.deletetime = num14 / 2;
                    particleSp.deletespeed = 2f / (float)num14;
                    particleSp.endparticle = false;
                    particleSp.customlasercolor = true;
                    particleSp.colortarget = new Color(0f, 1f, 1f);
                    particleSp.particlepercent = 0f;
                    particleSp.layer = 0;
                }
                // Laser charge (120 frames to full) and sweep easing (60 frames) advance only
                // while the boss is vulnerable and not shown in the database.
                if (!invincible && !inDatabase)
                {
                    lasermovemult += 0.0166666675f;
                    if (lasermovemult > 1f)
                    {
                        lasermovemult = 1f;
                    }
                    laserpercent += 1f / 120f;
                    if (laserpercent > 1f)
                    {
                        laserpercent = 1f;
                    }
                }
                position.Y += (float)Math.Sin(frame / 60f) / 5f;
                base.Update();
            }

            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                float num = 1f;
                if (stage == 0)
                {
                    num = 0f;
                }
                else if ((float)frame < 1200f)
                {
                    num = (float)frame / 1200f;
                }
                // Damage scales from 0.5x up to 0.85x plus 0.02x per version level as frame climbs
                // from 0 to 1200; at stage 0 it stays at 0.5x. At version 2 and frame 600, for
                // example, the factor is Lerp(0.5, 0.89, 0.5) = 0.695.
                damage = (int)((float)damage * MathHelper.Lerp(0.5f, 0.85f + (float)version * 0.08f / 4f, num));
                // Piercing hits, and hits landed while the player controls an enemy, lose 2 and
                // are then halved, unless a kick or stomp collision is active. Every other hit is
                // cut to a third, with a floor of 1.
                if ((piercedefense || player.enemycontrolling != null) && CheckCollisionInfo("kick") <= 0 && CheckCollisionInfo("stomp") <= 0)
                {
                    // The subtraction comes before the halving, so a piercing hit of 3 or less can
                    // end up at 0 or below.
                    damage -= 2;
                    damage /= 2;
                    hitintensity *= 2f;
                }
                else
                {
                    damage /= 3;
                    if (damage < 1)
                    {
                        damage = 1;
                    }
                    hitdistort = false;
                }
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }

            /// <summary>
            /// Normal drawing is empty. The body is drawn through DrawSpecial2, here only in
            /// database view.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                if (inDatabase)
                {
                    DrawSpecial2(spriteBatch, texture, shottexture, cameramatrix, isInBackground);
                }
            }

            public void DrawSpecial2(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                Vector2 vector = position;
                if (shatterpercent > 0f)
                {
                    vector += AngleToVector(frame * 100) * shatterpercent * 10f;
                }
                // Fixed seeds give the same sequence every frame, so per-ring jitter and spin stay
                // stable instead of flickering.
                Random random = new Random(512);
                int num = frame / 5 % 4;
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                float scale;
                // Rings expand from a scale that cycles through 0..0.3, stepping by 0.3 up to 1.
                // New rings keep appearing while older ones fade by 1 - scale.
                for (scale = (float)frame / 150f % 0.3f; scale < 1f; scale += 0.3f)
                {
                    DrawBasic(spriteBatch, tex, vector, new Rectangle(num * 80, 520, 80, 159), (float)(random.NextDouble() * 2.0 - 1.0) * shatterpercent * 10f * (inDatabase ? 0 : 1), Vector2.One * scale * (2f + shatterpercent * 2f), new Color(1f, 1f, 1f, (1f - scale) * (1f - shatterpercent)));
                }
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                Random random2 = new Random(139);
                for (int i = 0; i < 5; i++)
                {
                    float num2 = (float)Math.Sin((double)(frame * (float)(random2.NextDouble() * 2.0 - 1.0) * 0.1f)) * 0.5f + 0.5f;
                    float num3 = ((float)i / 5f + (float)frame / 55f) % 1f;
                    DrawBasic(spriteBatch, whitepixel, vector, new Rectangle(0, 0, 64, 64), frame * (float)(random2.NextDouble() * 2.0 - 1.0) * 0.1f, new Vector2(1f, (float)Math.Sin((double)(frame * (float)(random2.NextDouble() * 2.0 - 1.0) * 0.1f)) * 0.5f + 0.5f) * (1.5f - (float)i / 5f * 0.5f) * 2f * num3 * (1f + shatterpercent), new Color(1f, num2, num2, (2f - num3 * 2f) * (1f - shatterpercent) * laserpercent));
                }
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                DrawBasic(spriteBatch, tex, vector, new Rectangle(num * 80, 520, 80, 159), 0f, Vector2.One, new Color(0f, 0f, 0f, 0.5f * (1f - shatterpercent)));
                spriteBatch.End();
                Color color;
                if (shatterpercent > 0f)
                {
                    color = new Color(1f, 1f, 1f, 1f - shatterpercent);
                }
                else if (stage <= 1)
                {
                    color = new Color(1f, 0f, 0f, GetColorChangeAlpha());
                }
                else if (stage == 2)
                {
                    float num4 = (float)Math.Sin((double)((float)frame * 0.2f)) * 0.5f + 0.5f;
                    color = new Color(1f, 0f, num4, GetColorChangeAlpha());
                }
                else
                {
                    color = HSV((float)frame / 60f, 1f, 1f, GetColorChangeAlpha());
                }
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // The hue-shift effect is applied only while intact. During a shatter, the white
                // fading tint is drawn unmodified.
                if (shatterpercent == 0f)
                {
                    enemyEffectH.Begin();
                    enemyEffectH.CurrentTechnique.Passes[0].Begin();
                }
                DrawBasic(spriteBatch, tex, vector, new Rectangle(num * 80, 520, 80, 159), 0f, Vector2.One * (1f - shatterpercent), color);
                if (shatterpercent == 0f)
                {
                    enemyEffectH.CurrentTechnique.Passes[0].End();
                    enemyEffectH.End();
                }
                spriteBatch.End();
            }
        }

        public partial class Nabbel : Enemy
        {
            private int animframe;

            private int phaselength = 15;

            private int[] animstart = new int[7] { 4, 0, 4, 0, 4, 4, 8 };

            private int[] animdir = new int[7] { -1, 1, -1, 1, 1, 0, 1 };

            private bool isHead;

            private bool isPants;

            private int phasenum;

            private int deathframe;

            private Nabbel other;

            private SpriteEffects flip;

            private bool collidedleft;

            private bool collidedright;

            public Nabbel(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                position = FindSpawnPoint(spawnposition);
                // Subtype 0 is the joined enemy (head and pants). Subtype 1 is the head only,
                // subtype 2 the pants only. subtype is then cleared to 0.
                if (subtype == 0 || subtype == 1)
                {
                    isHead = true;
                }
                if (subtype == 0 || subtype == 2)
                {
                    isPants = true;
                }
                subtype = (typesub = 0);
                // The joined enemy gets one more collision slot, so Update can fill index 0 for
                // the head and index 1 for the pants.
                if (isHead && isPants)
                {
                    collisionoffset.Add(Vector2.Zero);
                    collisionradius.Add(0);
                }
                platformCollisionPoint = new Vector2[1] { new Vector2(0f, 50f) };
                weapondrop = 3;
                dropchance = 30;
                weapondroplist = new int[1] { 3 };
                version = GetUpgradeVersion(nextversion);
                if (version > 0)
                {
                    huechange = true;
                }
                direction = 1;
                hitpoints = 20 + version * 10;
                aurasize = 2f;
                editornameoffset = 80;
                interactWithPerbegs = true;
                flip = ((rand.Next(0, 2) != 0) ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
                Init();
                // subtype is already 0 here, so the subtype check never passes.
                if ((position.Y > 0f && position.Y < playheight) || subtype > 0 || loopvertically)
                {
                    if (layer)
                    {
                        enemies.Insert(0, this);
                    }
                    else
                    {
                        enemies.Add(this);
                    }
                }
            }

            public override void Init()
            {
                base.Init();
            }

            public override void Spawning()
            {
                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }

            public override void Death()
            {
                // A half that dies while its partner lives adds no kill; only the last one counts.
                if (other != null && !other.dead)
                {
                    nokillincrement = true;
                }
                if (isHead && isPants)
                {
                    nokillincrement = true;
                    donotspawnitems = true;
                }
                // The joined version-3 enemy skips base death here. DeSpawning later handles its
                // split and its death effect.
                if (!isHead || !isPants || version < 3)
                {
                    base.Death();
                }
                if (version == 3 && isHead && isPants)
                {
                    levelendexplosiontimer = 240;
                }
            }

            public override void DeSpawning()
            {
                // A joined enemy splits into two halves on death unless hitdamage is above 65530.
                // In that case the halves are still created but are killed at once below.
                if (isHead && isPants && hitdamage < 65530)
                {
                    // nextversion is set so both halves are built at the parent's upgrade level.
                    nextversion = version;
                    Nabbel nabbel = new Nabbel(0, 1, position + new Vector2(0f, GetHeadOffset()), layer: false);
                    Nabbel nabbel2 = new Nabbel(0, 2, position + new Vector2(0f, GetPantsOffset()), layer: false);
                    nabbel.willdropweapon = willdropweapon;
                    nabbel2.willdropweapon = willdropweapon;
                    nabbel.weapondrop = weapondrop;
                    nabbel2.weapondrop = weapondrop;
                    // Ammo and score are shared by integer halving, so an odd amount loses 1.
                    nabbel.ammodrop = ammodrop / 2;
                    nabbel2.ammodrop = ammodrop / 2;
                    nabbel.animframe = animframe;
                    nabbel2.animframe = animframe;
                    nabbel.phasenum = phasenum;
                    nabbel2.phasenum = phasenum;
                    // spawnframe 19 ends the halves' spawn phase on their next Spawning tick.
                    nabbel.spawnframe = 19;
                    nabbel2.spawnframe = 19;
                    nabbel.other = nabbel2;
                    nabbel2.other = nabbel;
                    nabbel.hitby = hitby;
                    nabbel2.hitby = hitby;
                    nabbel.hittime = hittime;
                    nabbel2.hittime = hittime;
                    nabbel.flip = flip;
                    nabbel2.flip = flip;
                    nabbel.score = score / 2;
                    nabbel2.score = score / 2;
                    nabbel.type = type;
                    nabbel2.type = type;
                    // The halves walk in opposite directions and are knocked apart vertically.
                    nabbel.direction = -direction;
                    nabbel2.direction = direction;
                    nabbel.isTarget = isTarget;
                    nabbel2.isTarget = isTarget;
                    nabbel.isBoss = isBoss;
                    nabbel2.isBoss = isBoss;
                    nabbel.stoptime = stoptime;
                    nabbel2.stoptime = stoptime;
                    nabbel.burntime = burntime;
                    nabbel2.burntime = burntime;
                    nabbel.burntype = burntype;
                    nabbel2.burntype = burntype;
                    nabbel.knockback.Y = -5f;
                    nabbel2.knockback.Y = 5f;
                    if (version == 3 && gamemode != GameMode.Mission)
                    {
                        smallerdeatheffect = true;
                        base.Death();
                        if (gamemode != GameMode.Mission)
                        {
                            nabbel.CreateHealthBar("Nabbel " + Font.Greek(3) + " Head", hasOmega: false, 1);
                            nabbel2.CreateHealthBar("Nabbel " + Font.Greek(3) + " Pants", hasOmega: false, 0);
                        }
                        // At version 3, outside missions, each half gets max hitpoints / 1.8 and
                        // its own health bar. Loot is turned off for both.
                        nabbel.hitpointmax = (int)((float)hitpointmax / 1.8f);
                        nabbel2.hitpointmax = (int)((float)hitpointmax / 1.8f);
                        nabbel.hitpoints = nabbel.hitpointmax;
                        nabbel2.hitpoints = nabbel2.hitpointmax;
                        nabbel.willdropweapon = false;
                        nabbel2.willdropweapon = false;
                        nabbel.healthchance = 0;
                        nabbel2.healthchance = 0;
                        nabbel.ammochance = 0;
                        nabbel2.ammochance = 0;
                    }
                    spawning = false;
                    delete = true;
                    if (hitdamage > 65530)
                    {
                        nabbel.hitpoints = 0;
                        nabbel2.hitpoints = 0;
                        nabbel.Death();
                        nabbel2.Death();
                    }
                    return;
                }
                platformCollisionPoint = new Vector2[0];
                deathframe++;
                int num = 1;
                // Fall speed starts at -3 (rising) and grows by 0.1 per frame, so the body rises
                // briefly before dropping off screen.
                float num2 = (float)(deathframe - 30) * (float)num * 0.1f;
                ParticleSp particleSp = new ParticleSp(ParticleSpType.Wind);
                particleSp.speed2.Y = num2;
                particleSp.position = position + AngleToVector(RandAngle()) * 40f * RandUnit();
                particleSp.position2 = particleSp.position;
                particleSp.deletetime = 1;
                particleSp.customlasercolor = true;
                particleSp.colortarget = new Color(0, 255, 0);
                particleSp.deletespeed = 1f / 35f;
                particleSp.layer = 0;
                particleSp.laserwidth *= 0.2f;
                position.Y += num2;
                if ((!loopvertically && position.Y > (float)playheight + 150f) || (loopvertically && position.Y > cameray + (float)screenheight / camerazoom + 30f))
                {
                    spawning = false;
                }
            }

            public override void Update()
            {
                if (!isHead)
                {
                    platformCollisionPoint = new Vector2[1] { new Vector2(0f, 25f) };
                }
                // A lone head, which has no legs, is nudged back inside a 30-unit margin at the
                // top and bottom of the play area.
                if (isHead && !isPants && !loopvertically && position.Y < 30f)
                {
                    position.Y += 1f;
                }
                if (isHead && !isPants && !loopvertically && position.Y > (float)(playheight - 30))
                {
                    position.Y -= 1f;
                }
                // Each phase lasts phaselength·2 frames. The enemy walks for the first half and
                // stands still for the second; phase 5 never walks.
                if (animframe < phaselength && phasenum != 5)
                {
                    speed.X = direction * 3;
                    if (isPants)
                    {
                        speed.Y = 2f;
                    }
                }
                else
                {
                    speed = Vector2.Zero;
                }
                animframe++;
                if (animframe >= phaselength * 2)
                {
                    animframe = 0;
                    phasenum++;
                    // phasenum cycles through 7 phases. Phase 5 is the shooting phase and is
                    // skipped while HixantSucking is true; every other phase plays a maraca beat.
                    phasenum %= animstart.Length;
                    if (phasenum == 5 && !HixantSucking())
                    {
                        if (!Randomized)
                        {
                            int num2 = version;
                            // Shot level is capped at 2, while the shots still receive the full
                            // version.
                            if (num2 > 2)
                            {
                                num2 = 2;
                            }
                            if (isHead && isPants)
                            {
                                new NabbelShot(position + new Vector2(30f, -50f), new Vector2(1f, -1f) * 3f, version, num2, this, sound: true);
                                new NabbelShot(position + new Vector2(-30f, -50f), new Vector2(-1f, -1f) * 3f, version, num2, this, sound: false);
                            }
                            else if (isHead)
                            {
                                new NabbelShot(position + new Vector2(0f, 20f), new Vector2(0f, 1f) * 3f, version, num2, this, sound: true);
                            }
                            else if (isPants)
                            {
                                new NabbelShot(position + new Vector2(0f, -20f), new Vector2(0f, -1f) * 3f, version, num2, this, sound: true);
                            }
                        }
                        else
                        {
                            int num3 = version;
                            if (version == 3)
                            {
                                num3 = 5;
                            }
                            if (isHead && isPants)
                            {
                                PandemoniumShot(0, num3, position + new Vector2(30f, -50f), AngleTo(Vector2.Zero, new Vector2(1f, -1f)), sound: false);
                                PandemoniumShot(0, num3, position + new Vector2(-30f, -50f), AngleTo(Vector2.Zero, new Vector2(-1f, -1f)), sound: true);
                            }
                            else if (isHead)
                            {
                                PandemoniumShot(0, num3, position + new Vector2(0f, 20f), (float)Math.PI / 2f, sound: true);
                            }
                            else if (isPants)
                            {
                                PandemoniumShot(0, num3, position + new Vector2(0f, -20f), -(float)Math.PI / 2f, sound: true);
                            }
                        }
                    }
                    else if (isPants)
                    {
                        Sound.Play("maraca", 0.7f, 0.7f, true, position);
                    }
                    else
                    {
                        Sound.Play("maraca", 0.7f, 1f, true, position);
                    }
                }
                int num4 = 0;
                float num5 = Math.Min((float)animframe / (float)phaselength, 1f);
                // num5 drives the 0..1 bounce of the collision offset. Odd phases and phase 6 play
                // it in reverse, and phase 5 holds it at 1.
                if (phasenum % 2 == 1 || phasenum == 6)
                {
                    num5 = 1f - num5;
                }
                if (phasenum == 5)
                {
                    num5 = 1f;
                }
                // num4 walks the collision slots, so a lone half always uses slot 0.
                if (isHead)
                {
                    collisionradius[num4] = 40;
                    collisionoffset[num4] = new Vector2(0f, 15f + num5 * -15f + GetHeadOffset());
                    CollisionRadiusPlayer(position + collisionoffset[num4], 15, 10f, this);
                    num4++;
                }
                if (isPants)
                {
                    collisionradius[num4] = 30;
                    collisionoffset[num4] = new Vector2(0f, 5f + num5 * -15f + GetPantsOffset());
                    CollisionRadiusPlayer(position + collisionoffset[num4], 15, 10f, this);
                    num4++;
                }
                // One wind strand per body part, plus one more at version 2.
                for (int i = 0; i < ((isHead && isPants) ? 2 : 1) + ((version == 2) ? 1 : 0); i++)
                {
                    ParticleSp particleSp = new ParticleSp(ParticleSpType.Wind);
                    particleSp.speed = speed;
                    particleSp.speed2 = speed;
                    if (isHead && isPants)
                    {
                        particleSp.position = position + collisionoffset[0] + new Vector2(RandUnit() * 15f, 5f);
                        particleSp.position2 = position + collisionoffset[1] + new Vector2(0f, -5f);
                    }
                    else if (isHead)
                    {
                        particleSp.position = position + collisionoffset[0] + new Vector2(RandUnit() * 15f, 20f);
                        particleSp.position2 = position + collisionoffset[0] + new Vector2(0f, 20f);
                        particleSp.speed2.Y += 7f;
                    }
                    else
                    {
                        particleSp.position = position + collisionoffset[0] + new Vector2(RandUnit() * 15f, -10f);
                        particleSp.position2 = position + collisionoffset[0] + new Vector2(0f, -10f);
                        particleSp.speed2.Y -= 7f;
                    }
                    particleSp.position2.X = particleSp.position.X;
                    particleSp.deletetime = 1;
                    particleSp.customlasercolor = true;
                    if (Randomized)
                    {
                        particleSp.colortarget = HSV(GetRandomHue());
                    }
                    else if (version >= 2)
                    {
                        particleSp.colortarget = new Color(0, 0, 255);
                    }
                    else if (version == 1)
                    {
                        particleSp.colortarget = new Color(255, 0, 255);
                    }
                    else
                    {
                        particleSp.colortarget = new Color(0, 255, 0);
                    }
                    particleSp.deletespeed = 0.2f;
                    particleSp.layer = 0;
                }
                base.Update();
                // Knockback is added to speed only for the terrain collision pass and removed
                // afterwards, so it does not build up in speed.
                position += knockback;
                speed += knockback;
                collidedleft = false;
                collidedright = false;
                Rectangle rectangle;
                if (isHead && isPants)
                {
                    rectangle = new Rectangle(-20, -40, 40, 90);
                }
                else if (isHead)
                {
                    rectangle = new Rectangle(-20, -30, 40, 50);
                }
                else
                {
                    rectangle = new Rectangle(-20, -20, 40, 45);
                }
                StandardCollision(rectangle, 2);
                InWallCheck(rectangle);
                perbegHitbox = rectangle;
                // When pinned between walls on both sides, the enemy breaks out by destroying
                // terrain in an enlarged box every 15 frames.
                if (collidedleft && collidedright && frame % 15 == 0)
                {
                    rectangle.Inflate(20, 2);
                    DestroyTerrainBox(position, rectangle);
                }
                speed -= knockback;
            }
        }
    }
}
