/*
 * Two Kumalo enemy shots that act through particles and area hit checks instead of a sprite.
 * KumaloExplodingShot flies while its speed falls linearly toward zero over brickheight frames,
 * leaving a spark trail. On the next update it bursts into fire, sphere explosions, one radius-90
 * player hit check, screen shake and sound, then deletes itself. KumaloGasCloud drifts for maxtime
 * frames as a fire cloud that swells and fades. Update and DrawSpecial compute the same mod
 * envelope from timer, which scales the cloud's size, drift, hit radius, hit strength and opacity.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public class KumaloExplodingShot : EnemyShot
        {
            /// <summary>
            /// Frames since launch; it equals brickheight on the update that detonates.
            /// </summary>
            int timer;
            public KumaloExplodingShot(Vector2 Pos, Vector2 Speed, Enemy Owner)
            {
                Sound.Play("laser1", 0.5f, RandUnit() * 0.5f + 0.5f);
                position = Pos;
                speed = Speed;
                owner = Owner;
                timer = 0;
                Init();
                for (int i = 0; i < 5; i++)
                {
                    new Particle(position, speed * 2 + AngleToVector(RandAngle()) * 2, 2, 2, 0, Color.White, new Color(1, (float)rand.NextDouble(), 0, 1), 0, rand.Next(10, 30));
                }
            }

            /// <summary>
            /// Flight phase: slowdown falls linearly from brickheight/60 at launch to 1/60 on the
            /// last flight frame, so the shot coasts to a stop. alpha fades the trail in over the
            /// first 10 frames.
            /// </summary>
            public override void Update()
            {
                if (timer < brickheight)
                {
                    float slowdown = (brickheight - timer) / 60f;
                    position += speed * slowdown;
                    float alpha = Math.Min(timer / 10f, 1);
                    Vector2 speed2 = AngleToVector(RandAngle()) * RandUnit() * 3;
                    new Particle(position, speed2, 0, alpha * 0.8f, 0, Color.White, Color.Yellow, 0, 10);
                    new Particle(position, speed2, 8, alpha * 0.9f, 0, Color.Black, Color.Black, 0, 10, 4);
                    timer++;
                    return;
                }
                // Detonation. power 80 scales the burst: fire starts up to 70*80/95, about 58.9
                // units, from the centre. Shake strength is 20*80/95, about 16.8, and volume is
                // clamp(1.6, 0, 1)*0.75 = 0.75.
                float power = 80;
                for (int i = 0; i < 10; i++)
                {
                    Vector2 speed = AngleToVector(RandAngle()) * (float)rand.NextDouble() * 70 * (power / 95f);
                    ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                    p.position = position + speed;
                    p.speed = speed / 10;
                    p.scale = Vector2.One * 3;
                    int time = rand.Next(15, 40);
                    // scaleadd of -3/time takes the scale of 3 to exactly zero on deletetime.
                    p.scaleadd = -Vector2.One * 3 / time;
                    p.deletetime = time;
                    // Shifts the particle's sprite source region; owners with version above 0 get
                    // a further 40 added.
                    p.graphics.Y += 194;
                    if (owner.version > 0)
                    {
                        p.graphics.Y += 40;
                    }
                    p.acceleration.Y = -0.8f;
                    p.color.A = 90;
                    new Particle(position + speed, speed / 10, 2, 5 * (power / 95f), 0, Color.White, new Color(1, (float)rand.NextDouble(), 0, 1), rand.Next(-10, 10), rand.Next(5, brickheight));
                }
                new SphereExplosion(position, 90, 30, 3, 0, 0, owner);
                // A second sphere with radiusadd 10 that fades twice as fast at half alpha,
                // layered over the first.
                SphereExplosion s = new SphereExplosion(position, 90, 1, 3, 0, 0, owner);
                s.radiusadd = 10;
                s.disappearspeed *= 2;
                s.alpha /= 2;
                // The shot's only damage: one player hit check of radius 90, on the detonation
                // frame.
                CollisionRadiusPlayer(position, 90, 15, owner);
                new Particle(position, Vector2.Zero, 3, 0, 8, Color.White, new Color(1f, 1f, 0, 0), 0, rand.Next(10, 20), new Vector2(0, 1), Vector2.One, RandAngle());
                ShakeScreen(10, 20f * (power / 95f));
                Sound.Play("explode2", MathHelper.Clamp(power / 50f, 0, 1f) * 0.75f, RandUnit() * 0.7f + 0.3f, true, position);
                // Deleted in the same update it detonates, so the burst happens once.
                delete = true;
            }

            /// <summary>
            /// Empty: the shot is seen only through the particles it spawns.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {

            }
        }

        public class KumaloGasCloud : EnemyShot
        {
            int timer;
            int maxtime;
            float radius;
            /// <summary>
            /// Adds itself to enemyshots directly instead of calling Init.
            /// </summary>
            public KumaloGasCloud(Vector2 pos, Vector2 spd, int maxtime, float radius, Enemy owner)
            {
                position = pos;
                speed = spd;
                this.owner = owner;
                this.maxtime = maxtime;
                this.radius = radius;
                reflectable = false;
                timeslowimmune = true;
                piercing = true;
                drawOnBottomLayer = true;
                timer = 0;
                enemyshots.Add(this);
            }
            public override void Update()
            {
                // mod rises with timer/120 and falls with the remaining frames over 60. Lerp(mod,
                // 1, mod) equals 2*mod - mod², an ease. Example: at timer 60 with enough time
                // left, mod is 0.5 and becomes 0.75.
                float mod = Math.Min(maxtime - timer, brickheight);
                mod /= 60;
                mod = Math.Min(mod, timer / 120f);
                mod = MathHelper.Lerp(mod, 1, mod);
                // A puff spawns every third frame and stops once brickheight or fewer frames
                // remain, letting the cloud fade out.
                if (timer % 3 == 0 && maxtime - timer > brickheight)
                {
                    ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                    p.position = position;
                    p.scale = new Vector2(radius * 1 / 20) * mod;
                    p.deletetime = 1;
                    p.deletespeed = 0.025f;
                    p.angle = RandAngle();
                    p.rotationspeed = RandUnit();
                    p.layer = 0;
                    p.speed = speed;
                    p.color.A = (byte)brickheight;
                    p.scaleadd = new Vector2(radius * 1 / 32 * p.deletespeed, p.scale.Y * -p.deletespeed) * mod;
                }
                // The hit radius is 70% of the scaled radius; the strength also ramps in over the
                // first 120 frames on top of mod.
                CollisionRadiusPlayer(position, (int)(radius * mod * 0.7f), 0.2f * mod * Math.Min(timer / 120f, 1), owner);
                timer++;
                // timer starts at 0, so the cloud is deleted on update maxtime + 1.
                if (timer > maxtime)
                {
                    delete = true;
                }
                position += speed * mod;
            }

            /// <summary>
            /// Two batches, because the blend mode changes: 40 alpha-blended puffs, then 4 additive
            /// glows. mod is computed exactly as in Update, so what is drawn matches the hit area.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                float mod = Math.Min(maxtime - timer, brickheight);
                mod /= 60;
                mod = Math.Min(mod, timer / 120f);
                mod = MathHelper.Lerp(mod, 1, mod);
                Rectangle DarknessRique = new Rectangle(768, 768, 256, 256);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // Seeded with shotid, so each cloud's puffs keep the same random angles every
                // frame. This holds because each puff draws the same number of values.
                Random r = new Random(shotid);
                for (int i = 0; i < 40; i++)
                {
                    // lifemod cycles from 0 to 1 every 240 frames, staggered by i/40, so puffs
                    // keep moving outward and shrinking.
                    float lifemod = (timer / 240f + i / 40f) % 1;
                    Color c = new Color((float)Math.Sin(timer / 5f + lifemod * 3 + i) * 0.5f + 0.5f, 1, 0);
                    float extremity = 1;
                    if (extremity > 0)
                    {
                        c = Color.Lerp(c, new Color(255, 0, 255), (float)(Math.Sin(timer / 4f + lifemod * 9 + i) * 0.5f + 0.5f) * extremity);
                    }
                    // Alpha stays full until lifemod passes 2/3, then falls to 0 at 1. At lifemod
                    // 0.9 it is 128*0.3 = 38.4, times mod².
                    c.A = (byte)(128 * MathHelper.Min(3 - lifemod * 3, 1) * mod * mod);
                    DrawBasicLooped(spriteBatch, texture[7], position + AngleToVector((float)r.NextDouble() * (float)Math.PI * 2 + lifemod) * lifemod * radius * mod, DarknessRique, MathHelper.ToRadians((float)r.NextDouble() * (float)Math.PI * 2 + (lifemod * ((float)r.NextDouble() - 0.5f) * 360)), new Vector2(radius / 150f * MathHelper.Min(1 - lifemod * 1, 1)), c);
                }
                spriteBatch.End();
                float a = mod * mod;
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                for (int i = 0; i < 4; i++)
                {
                    // Four glows orbit the centre, tinted from green (i = 0) to magenta (i = 3).
                    // The alpha factor gives 0.25a, 0.35a, 0.35a and 0.25a for i = 0 to 3.
                    DrawBasicLooped(spriteBatch, texture[7], position + AngleToVector(i * (float)Math.PI * 2 / 4 + timer / 30f - shotid - (i * timer / 35f)) * (float)Math.Sin(timer * (i * 2.71f + 2) * 0.001f + shotid + i * 20) * radius / 10, new Rectangle(409, 817, 198, 198), 0, Vector2.One * radius / 180f, new Color(i / 3f, 1 - i / 3f, i / 3f, (2 - Math.Abs(1.5f - i) / 2) * a / 5));
                }
                spriteBatch.End();
            }
        }
    }
}
