using System;
using System.Collections.Generic;
using System.Linq;

#if WINDOWS
using System.Windows.Forms;
#endif

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Orzinav : Enemy
        {
            bool transformed;
            int transformanim;
            float transformpercent;
            float absorbpercent;
            public int powerupmod;
            float angle;
            public int powerupnum = -1;
            List<SoundEffectInstance> absorbsounds;

            Particle3D flamebg;
            Particle3D flamefg;
            Tentacle chain;

            float spawnpercent;

            int deathseed;
            float deathpercent;

            float flamesize;

            Vector2 randommovement = Vector2.Zero;

            Vector2 lanternpos;
            float lanternangle;
            bool lanternshattered;

            float directionfloat;

            ProfaneEdict edict;
            float scythechargetime;
            int scytheattacktimer;

            int cutscenetimer;

            List<Particle> hiteffects;

            public bool cloaked = true;

            public bool noattack;

            bool nodropharvester;

            int randommovedelay;

            public Orzinav(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);
                huechange = true;
                absorbsounds = new List<SoundEffectInstance>();

                spikeimmune = true;

                lavaimmune = true;
                acidimmune = true;
                lavaimmune = true;
                diesfrombottom = false;
                diesfromtop = false;
                processoffscreen = true;

                if (enemytype == 0)
                {
                    hitpoints = 55;
                }
                else
                {
                    hitpoints = 55;
                }

                if (hardmode)
                {
                    hitpoints *= 2;
                }

                if (type == 1)
                {
                    weapondroplist = new int[] { 23 };
                    replacedshots = new int[0];
                }
                Init();

                editornameoffset += 10;

                if ((position.Y > 0 && position.Y < playheight) || loopvertically)
                {
                    if (inDatabase && enemytype == 0)
                    {
                        new Items.WeaponPickup(new Vector2(playwidth - 100, playheight / 2), rand.Next(0, 10), maxammo / 3, false);
                    }

                    flamebg = new Particle3D(whitepixel, PrimitiveType.TriangleList, SpriteBlendMode.Additive, 36, GetColor(powerupnum), true);
                    flamefg = new Particle3D(whitepixel, PrimitiveType.TriangleList, SpriteBlendMode.Additive, 36, Color.White, true);

                    chain = new Tentacle(GetHandPos(), whitepixel, new Rectangle(276, 419, 12, 17), Rectangle.Empty, Rectangle.Empty, 5, 0.1f, 0.005f, 0.02f, false, true, true);
                    chain.width = 0;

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
                spawnframe = 20;
                spawning = false;
            }

            public override void Death()
            {
                deathseed = rand.Next(0, 100000);

                ShakeScreen(10, 5);

                if (transformed)
                {
                    BigExplosion(position, brickheight, 0.1f, 0.3f, GetColor(powerupnum));
                }

                absorbsounds.Clear();

                absorbsounds.Add(Sound.Play("sun", 1, 1, true, position));

                if (transformed)
                {
                    absorbsounds.Add(Sound.Play("flame", 1, 1, true, position));
                }

                base.Death();
            }

            public override void DeSpawning()
            {
                frame++;

                AnimateFlame(ref flamebg, ref flamefg, enemytype == 1, position + new Vector2(GetDirection() * -20, -50) * (1 - transformpercent), transformpercent, transformed, deathpercent, flamesize, frame, powerupnum);

                flamesize += 0.02f;
                if (flamesize < 0)
                {
                    flamesize = 0;
                }

                if (frame % 4 == 0 && absorbsounds.Count() > 0)
                {
                    absorbsounds[0].Pitch = MathHelper.Clamp(-1 + deathpercent * 1.5f + RandUnit() * 0.1f, -0.5f, 1);
                }

                if (frame % 3 == 0 && absorbsounds.Count() > 1)
                {
                    absorbsounds[1].Pitch = (float)rand.NextDouble() * 1.5f - 0.5f;
                }

                if (transformed)
                {
                    deathpercent += 1f / 140;
                }
                else
                {
                    deathpercent += 1f / 90;
                }

                chain.width -= 0.05f;
                if (chain.width < 0)
                {
                    chain.width = 0;
                }

                float partpercent = Math.Min(deathpercent * 4, 1 - deathpercent);
                if (transformed)
                {
                    partpercent *= 1.3f;
                }

                if (deathpercent < 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        new Particle(GetDeathPos(i), Vector2.Zero, 1, partpercent, partpercent / 2, Color.White, GetColor(powerupnum), 0, 10, 3);
                    }
                }

                if (transformed)
                {
                    lanternangle += (float)(new Random(deathseed / 2).NextDouble() * 2 - 1) * 0.05f;
                }

                if (enemytype == 1)
                {
                    lanternshattered = true;
                }

                if (transformed && deathpercent > 0.1f && !lanternshattered)
                {
                    lanternpos.Y += (deathpercent - 0.1f) * 9;

                    if (TerrainCheckCamera(position + lanternpos))
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            new Particle(position + lanternpos, AngleToVector(RandAngle()) * RandUnit() * 4, 2, 1.5f, 0, GetColor(powerupnum), GetColor(powerupnum), 0, rand.Next(10, 20));
                            new Particle(position + lanternpos, AngleToVector(RandAngle()) * RandUnit() * 4, 10, 2, 0, Color.Red, Color.Red, 0, rand.Next(10, 20), 4);
                        }

                        Sound.Play("yolomowalk", 0.8f, 1, true, position + lanternpos);

                        lanternshattered = true;
                    }

                    else if ((position + lanternpos).Y > playheight + 50)
                    {
                        lanternshattered = true;
                    }

                    lanternpos += position;
                    LanternLight();
                    lanternpos -= position;
                }

                if (deathpercent >= 1)
                {
                    if (!transformed || lanternshattered)
                    {
                        deathpercent = 1;

                        spawning = false;
                    }
                }
            }

            void LanternLight()
            {
                if (enemytype == 0 && transformed)
                {
                    new Particle(lanternpos, Vector2.Zero, 2, 1 * transformpercent, 0, Color.White, GetColor(powerupnum), 0, 30, 3);
                }
            }

            Vector2 GetDeathPos(int num)
            {
                Vector2 stableoffset1 = AngleToVector(MathHelper.ToRadians(-135 + num * 90 + (float)(new Random(deathseed * 2 - num * 148).NextDouble() * 2 - 1) * (30 + deathpercent * 80))) * (20 + (float)Math.Sin(Math.Min(deathpercent * 3, 1) * MathHelper.PiOver2) * 50) + new Vector2(0, 50 * deathpercent);
                stableoffset1.X *= -direction;

                Vector2 stableoffset2 = AngleToVector(MathHelper.ToRadians(45 + num * 90 + deathpercent * -500 * direction)) * deathpercent * 80;

                Vector2 floatup = new Vector2(0, -150 * deathpercent);

                float rivercrabanimation = Math.Max(-1.0f + deathpercent * 2, 0);
                rivercrabanimation = (float)(1.0f - Math.Cos(rivercrabanimation * MathHelper.PiOver2));

                return position + Vector2.Lerp(Vector2.Lerp(stableoffset1 + stableoffset2, stableoffset1 + stableoffset2, deathpercent * 2), floatup, rivercrabanimation);
            }
        }

        public class Nebwaht : Enemy
        {
            float animation;

            bool attacking;
            int attackdelay = -1;
            
            bool shotlightning;

            int turndelay;

            SpecialTile platform;

            Vector2 absolutepos;
            Vector2 absolutelastpos;

            int width;

            public bool docile;

            public Nebwaht(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                docile = type == 1;

                enemytype = 0;
                position = FindSpawnPoint(spawnposition, true);
                CalculatePos();
                CalculatePos();
                animation = rand.Next(0, 32);
                aurasize = 1.5f;
                width = 80;
                hitpoints = brickheight;

                processoffscreen = true;

                if (!docile)
                {
                    weapondroplist = new int[] { 17 };
                }

                Init();

                SetOptionNum(1);

                editornameoffset = 64;

                aurasize = 2;
                spikeimmune = true;
                lavaimmune = true;
                acidimmune = true;
                diesfrombottom = false;
                diesfromtop = false;

                if ((position.Y > 0 && position.Y < playheight) || loopvertically)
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

            void CalculatePos()
            {
                absolutelastpos = absolutepos;
                absolutepos = position - new Vector2(camera, 0);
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
                base.Death();
            }

            public override void DeSpawning()
            {
                spawnframe -= 1;


                if (spawnframe <= 0)
                {
                    spawning = false;
                }
            }

            public override void Update()
            {
                if (frame == 0)
                {
                    platform = CreatePlatform(Vector2.Zero, new Vector2(100, 0));
                    platform.link = this;
                }

                if (!attacking)
                {
                    animation += 0.25f;

                    if (animation >= 32)
                    {
                        animation -= 32;
                    }

                    if (attackdelay == 0)
                    {
                        if ((int)animation == 8 || (int)animation == 24)
                        {
                            if (!docile)
                            {
                                attacking = true;
                                shotlightning = false;

                                animation = 32;
                            }
                        }
                    }

                    if (attackdelay > 0)
                    {
                        attackdelay--;
                    }

                    else
                    {
                    if (attackdelay < 0)
                    {
                        attackdelay = 100 + rand.Next(0, 3) * 50;
                    }
                    }
                }

                else
                {

                animation += 0.25f;

                if (animation < 41 && frame % 7 == 0)
                {
                    Sound.Play("shot3", 1, -1 + 2 * ((animation - 32) / 9), true, position);
                }

                if (animation >= 45 && attackdelay >= -5)
                {
                    attackdelay--;
                    animation -= 2;
                    if (!Randomized)
                    {
                        Sound.Play("lightning", 0.3f, 1 + attackdelay / 8f, true, position);
                    }
                }

                if (animation >= 42 && animation <= 44 && frame % 2 == 0)
                {
                    if (attackdelay == 0)
                    {
                        if (!Randomized)
                        {
                            Sound.Play("lightning", 1, 1, true, position);
                            Sound.Play("plasmatornado", 1, 1, true, position);

                            for (int i = 0; i < 10; i++)
                            {
                                ParticleSp plasma = new ParticleSp(ParticleSpType.Lightning);

                                plasma.position = position + new Vector2(0, 50);
                                plasma.position2 = plasma.position;
                                plasma.speed = AngleToVector(i * MathHelper.PiOver2 * 4 / 10) * 4;
                                if (turndelay == 0)
                                {
                                    plasma.speed += speed;
                                    plasma.speed2 += speed;
                                }
                                plasma.laserwidth = 12;

                                plasma.frame = i;
                                plasma.deletetime = 3;

                                plasma.colortarget = new Color((byte)255, (byte)0, (byte)255);
                            }
                        }
                        else
                        {
                            PandemoniumShot(0, 4, position + new Vector2(0, 50), MathHelper.PiOver2, true);
                        }

                        for (int i = 0; i < 3; i++)
                        {
                            new Particle(position + new Vector2(0, 50), turndelay == 0 ? speed : Vector2.Zero, 4, 1, 5, Color.White, Color.TransparentWhite, 0, 5 + i * 10);
                        }
                        new Particle(position + new Vector2(0, 50), (turndelay == 0 ? speed : Vector2.Zero) + new Vector2(0, 10), 4, 1, 10, Color.White, Color.TransparentWhite, 0, 20);

                        ShakeScreen(30, 10);
                        attackdelay--;
                    }

                    Vector2 lightningstart = position + new Vector2(0, 10);

                    if (!Randomized)
                    {
                        KrijylBolt bolt = new KrijylBolt(lightningstart, position + new Vector2(RandUnit() * 10, rand.Next(150, 300)), 10, false, true, false, this);
                    }

                    lightningstart.Y += 40;

                    for (int i = 0; i < 3; i++)
                    {
                        ParticleSp plasma = new ParticleSp(ParticleSpType.Lightning);
                        float angle = RandAngle();
                        plasma.position = lightningstart + AngleToVector(angle) * 15;
                        plasma.position2 = lightningstart - AngleToVector(angle) * 15;
                        if (turndelay == 0)
                        {
                            plasma.speed = speed;
                            plasma.speed2 = speed;
                        }
                        plasma.laserwidth = 5;

                        plasma.frame = i;
                        plasma.deletetime = 3;

                        if (i % 3 == 0)
                        {
                            plasma.colortarget = new Color((byte)255, (byte)0, (byte)255);
                        }
                        else
                        {
                            if (i % 3 == 1)
                            {
                                plasma.colortarget = new Color((byte)0, (byte)0, (byte)255);
                            }
                            else
                            {
                                plasma.colortarget = new Color((byte)0, (byte)0, (byte)0);
                            }
                        }
                    }
                }

                if (animation >= 48)
                {
                    if (rand.Next(0, 2) == 0)
                    {
                        animation = 8;
                    }
                    else
                    {
                        animation = 24;
                    }
                    attacking = false;
                    attackdelay = -1;
                }
                }

                {
                    CollisionRadiusPlayer(position, 15, docile ? 5 : 10, this);
                }

                if (frame % 2 == 0 && platform != null)
                {
                    int trailsize = 10;
                    Vector2 start = position + new Vector2(0, -40);
                    Vector2 end = position + new Vector2(((frame / 5.5f) % 1) * width * 2 - width, -70);
                    if (platform.animation3 < 1)
                    {
                        end = Vector2.Lerp(start + AngleToVector(RandAngle()) * 20, end, Math.Max(platform.animation3, 0));
                    }
                    if (turndelay == 0)
                    {
                        end += speed * trailsize;
                    }

                    new Particle(start, (end - start) / (float)trailsize, 2, 1.5f, 0, Color.White, docile ? Color.Red : Color.Green, RandUnit() * 3, trailsize);
                }

                Vector2 predictedpos = speed * 3;
                if (speed.Y < -0.5f && frame % 2 == 0)
                {
                    predictedpos.Y -= 150;
                }
                bool overrideturn = false;
                for (int i = 0; i < 20; i++)
                {
                    if (TerrainCheckCamera(position + predictedpos + AngleToVector(i * MathHelper.PiOver2 * 4 / 20) * 26) && !overrideturn)
                    {
                        speed = -speed;
                        turndelay = 15;
                        overrideturn = true;
                    }
                }
                if (speed.Y > 0.5f && position.Y > playheight)
                {
                    speed = -speed;
                    turndelay = 15;
                }
                if (speed.Y < -0.5f && position.Y < 0)
                {
                    speed = -speed;
                    turndelay = 15;
                }
                if (turndelay > 0)
                {
                    turndelay--;
                    UpdateBase();
                }
                else
                {
                    base.Update();
                }

                CalculatePos();

                int platformoffset = -70;
                if (platform != null)
                {
                    platform.pos1 = new Point((int)absolutepos.X - width, (int)absolutepos.Y + platformoffset);
                    platform.pos2 = new Point((int)absolutepos.X + width, (int)absolutepos.Y + platformoffset);
                    platform.movedir = absolutepos - absolutelastpos;
                }
            }

            public override void Delete()
            {
                base.Delete();
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                int thisframe = (int)animation;
                if (docile)
                {
                    thisframe = thisframe / 2 + 48;
                }

                DrawBasic(spriteBatch, texture[39], position, new Rectangle((thisframe % 8) * 120, (thisframe / 8) * 120, 120, 120), 0, new Vector2(spawnframe / 20f, 8 - (spawnframe / 20f) * 7), GetDefaultColor());
            }

            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                int thisframe = 8;

                if (docile)
                {
                    thisframe = 52;
                }

                DrawBasic(spriteBatch, texture[39], position, new Rectangle((thisframe % 8) * 120, (thisframe / 8) * 120, 120, 120), 0, new Vector2(size), GetDefaultColor());

                for (int i = 0; i < 4; i++)
                {
                    DrawBasic(spriteBatch, Main.whitepixel, position + new Vector2(0, -70) * size + new Vector2(0, i), new Rectangle(0, 0, 2, 1), 0, new Vector2(width * (1 - (i / 30f)), 1) * size, new Color(0, 0.5f, 0, 1 - (i / 3f)));
                }
            }

            public override string[] GetOptionStrings()
            {
                return new string[] { "Left", "Right", "Up", "Down", "Stationary" };
            }

            public override void SetOptionNum(int num)
            {
                if (num % 5 == 0)
                {
                    speed = new Vector2(-1, 0);
                }
                if (num % 5 == 1)
                {
                    speed = new Vector2(1, 0);
                }
                if (num % 5 == 2)
                {
                    speed = new Vector2(0, -1);
                }
                if (num % 5 == 3)
                {
                    speed = new Vector2(0, 1);
                }
                if (num % 5 == 4)
                {
                    speed = new Vector2(0, 0);
                }

                if (!docile)
                {
                    speed *= 1.5f;
                }

                if (IsLevelFlippedHorizontally())
                {
                    speed.X *= -1;
                }
                if (IsLevelFlippedVertically())
                {
                    speed.Y *= -1;
                }

                base.SetOptionNum(num);
            }
        }

        public partial class GigaDengrahxCrystal : Enemy
        {
            public void DrawSpecial2(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                float sizemod = 0.7f + master.glassbreakpercent * 0.3f;

                Vector2 pos = position;
                if (shatterpercent > 0)
                {
                    pos += AngleToVector(frame * 100) * shatterpercent * 10;
                }

                Random randsm = new Random(512);

                int tframe = (frame / 5) % 4;
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                float darkpercent = master.glassbreakpercent * 0.5f + 0.5f;
                for (float s = (frame / 150f) % 0.3f; s < 1f; s += 0.3f)
                {
                    DrawBasic(spriteBatch, tex, pos, new Rectangle(tframe * 80 + 600, 270, 80, 159), ((float)randsm.NextDouble() * 2 - 1) * shatterpercent * 10, Vector2.One * sizemod * s * (2 + shatterpercent * 2), new Color(1 - darkpercent, 1 - darkpercent, 1 - darkpercent, (1 - s) * (1 - shatterpercent)));

                }
                spriteBatch.End();

                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                    Random rand = new Random(139);

                    for (int i = 0; i < 5; i++)
                    {
                        float bright = (float)Math.Sin(frame * ((float)rand.NextDouble() * 2 - 1) * 0.1f) * 0.5f + 0.5f;
                        
                        float percent = ((i / 5f) + frame / 55f) % 1f;
                        DrawBasic(spriteBatch, whitepixel, pos, new Rectangle(0, 0, 64, 64), frame * ((float)rand.NextDouble() * 2 - 1) * 0.1f, new Vector2(1, (float)Math.Sin(frame * ((float)rand.NextDouble() * 2 - 1) * 0.1f) * 0.5f + 0.5f) * (1.5f - (i / 5f) * 0.5f)  * 2 * percent * (1 + shatterpercent) * sizemod, new Color(1, 1, bright, (2 - percent * 2) * (1 - shatterpercent) * laserpercent));
                    }

                    spriteBatch.End();

                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                    DrawBasic(spriteBatch, tex, pos, new Rectangle(tframe * 80 + 600, 270, 80, 159), 0, Vector2.One * sizemod, new Color(0, 0, 0, 1f * (1 - shatterpercent)));

                    spriteBatch.End();
                }

                Color color;
                if (shatterpercent > 0)
                {
                    color = new Color(1f, 1f, 1f, 1 - shatterpercent);
                }
                else
                if (stage <= 2)
                {
                    color = new Color(1f, 0, 0, GetColorChangeAlpha());
                }
                else
                {
                    color = HSV((frame / 60f), 1, 1, GetColorChangeAlpha());
                }

                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                if (shatterpercent == 0)
                {
                    enemyEffectH.Begin();
                    enemyEffectH.CurrentTechnique.Passes[0].Begin();
                }

                DrawBasic(spriteBatch, tex, pos, new Rectangle(tframe * 80 + 600, 270, 80, 159), 0, Vector2.One * (1 - shatterpercent) * sizemod, color);

                if (shatterpercent == 0)
                {
                    enemyEffectH.CurrentTechnique.Passes[0].End();
                    enemyEffectH.End();
                }
                spriteBatch.End();
            }
        }
    }
}
