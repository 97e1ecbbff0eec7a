/*
 * Drives one enemy type that orbits twelve translucent dark particles in two rings around its
 * animated body. The constructor builds the rings, and Update advances a looping 0..1 animation
 * value and moves the particles through UpdateParticles with no fade. After Death sets the
 * animation value to 1, DeSpawning carries it up to 2, which fades and widens the rings while
 * DrawLexem turns and shrinks the body. At version 2, Update also emits lightning and applies a
 * growing radial player collision. DrawSpecial draws the two particle layers and then the body
 * through enemyEffect, switching blend functions per version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace kitty
{
    public partial class Main
    {
        public class Lexem : Enemy
        {
            /// <summary>
            /// Twelve entries: six per ring, at rings 1 and 2. UpdateParticles rewrites each
            /// element in place because Darkness is a struct.
            /// </summary>
            List<Darkness> darkparticles;
            /// <summary>
            /// Runs 0..1 while alive, wrapping every 120 ticks, and 1..2 while despawning.
            /// DrawLexem picks the sprite row and the death rotation and shrink from it.
            /// </summary>
            float animation;
            struct Darkness
            {
                public float graphicangle;
                public float frame;
                public float angle;
                public float distance;
                public Vector2 position;
                public float size;
                public float alpha;
            }
            public Lexem(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);
                version = GetUpgradeVersion(nextversion);
                // Version 1 is folded into 0, so version is 0 or 2 whenever GetUpgradeVersion
                // returns 0, 1 or 2. Hitpoints are then 50 or 70.
                if (version == 1) version = 0;
                if (version > 0) huechange = true;
                hitpoints = 50 + version * 10;
                spikeimmune = true;
                acidimmune = true;
                lavaimmune = true;
                Init();
                darkparticles = new List<Darkness>();
                // j is the ring multiplier, 1 or 2. Each ring has six particles 60 degrees apart,
                // for example i = 3 gives an angle of pi.
                for (int j = 1; j < 3; j++)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        Darkness particle;
                        particle = new Darkness();
                        particle.angle = i / 6f * (float)Math.PI * 2f;
                        particle.distance = j;
                        // Random phases keep the particles from pulsing and spinning in step.
                        particle.frame = (float)rand.NextDouble();
                        particle.graphicangle = (float)rand.NextDouble();
                        particle.alpha = 0f;
                        darkparticles.Add(particle);
                    }
                }
                // rand.Next(0, 2) yields 0 or 1, which maps to -1 or 1.
                direction = rand.Next(0, 2) * 2 - 1;
                // The enemy enters the enemies list only when it spawned inside the vertical play
                // range or the level wraps vertically. layer puts it at the front of the list
                // instead of the end.
                if ((position.Y > 0 && position.Y < playheight) || loopvertically)
                {
                    if (layer) enemies.Insert(0, this);
                    else enemies.Add(this);
                }
            }
            public override void Init()
            {
                base.Init();
            }
            public override void Spawning()
            {
                spawnframe++;
                // After 20 ticks spawnframe reaches 20, where DrawLexem's stretch becomes (1, 1).
                if (spawnframe >= 20) spawning = false;
            }
            public override void Death()
            {
                base.Death();
                // Starts the 1..2 range that DeSpawning and DrawLexem treat as the death
                // animation.
                animation = 1f;
            }
            public override void DeSpawning()
            {
                // fade eases from 0 to 1 as sin((animation - 1) * pi / 2), so it rises quickly at
                // first and levels off near the end.
                UpdateParticles((float)Math.Sin((animation - 1) * Math.PI / 2));
                animation += 1 / 120f;
                // 120 ticks after Death. Two Particle objects are spawned, with i-dependent
                // arguments 4 and 70, then 5 and 60.
                if (animation >= 2)
                {
                    spawning = false;
                    for (int i = 2; i < 4; i++)
                    {
                        new Particle(position, Vector2.Zero, 2, 0f, i + 2, new Color(1f, 0f, 1f, 1f), new Color(1f, 1f, 1f, 0f), RandUnit() * 5f, 80 - i * 10);
                    }
                }
            }
            void UpdateParticles(float fade)
            {
                for (int i = 0; i < darkparticles.Count(); i++)
                {
                    Darkness particle = darkparticles[i];
                    // Radius is distance times 50 plus or minus a 10 pulse plus up to 30 while
                    // fading. The inner ring stays within 40..90 and the outer within 80..180.
                    particle.position = AngleToVector(particle.angle) * particle.distance * (50f + ((float)Math.Sin(particle.frame * PI * 2) * 10f) + fade * 30);
                    particle.frame += 1 / 190f;
                    particle.frame %= 1;
                    particle.angle += 1 / 170f;
                    particle.graphicangle -= 1 / 150f;
                    // Alpha comes from the unscaled radius: 1.5 - r/80, clamped, times 0.6. For
                    // example r = 50 gives 0.525, r = 100 gives 0.15, and r of 120 or more gives
                    // 0.
                    particle.alpha = 1f - Distance(Vector2.Zero, particle.position) / 80f + 0.5f;
                    particle.alpha = MathHelper.Clamp(particle.alpha, 0, 1) * 0.6f;
                    // Size is taken before the fade-in and fade-out below, so only alpha ramps and
                    // the sprite size does not.
                    particle.size = particle.alpha * 2.3f;
                    // The drawn offset is 1.5 times the radius that alpha was computed from.
                    particle.position *= 1.5f;

                    // Fades in over the enemy's first 120 frames. At frame 0 alpha is pushed to
                    // zero or below.
                    particle.alpha -= 1 - Math.Min((frame / 120f), 1f);
                    // At fade = 1 at the end of the death animation, every particle is fully
                    // transparent.
                    particle.alpha *= 1 - fade;
                    darkparticles[i] = particle;
                }
            }
            public override void Update()
            {
                animation += 1 / 120f;
                animation %= 1;
                UpdateParticles(0);
                // Climbs back by 15 per tick after a hit. DrawSpecial turns it into the body's
                // grey level, gb.
                if (damagecolor < 240) damagecolor += 15;
                if (version == 2)
                {
                    // beamrange grows from -150 to 200 over 120 frames and passes 20 at about
                    // frame 59. Only then do lightning and collision start.
                    float beamrange = MathHelper.Lerp(-150, 200, Math.Min(frame / 120f, 1f));
                    if (beamrange > 20)
                    {
                        ParticleSp line = new ParticleSp(ParticleSpType.Lightning);
                        line.position = position + AngleToVector(RandAngle()) * beamrange;
                        line.position2 = position + AngleToVector(RandAngle()) * beamrange;
                        float time = 20;
                        line.deletespeed = 1 / time;
                        // speed2 is taken from the unhalved endpoint before the next line pulls
                        // position2 halfway toward the centre.
                        line.speed2 = (line.position2 - position) / (time * 2);
                        line.position2 += (position - line.position2) / 2f;
                        line.deletetime = 1;
                        line.colortarget = new Color(0, 128, 255);
                        line.wrap = false;
                        // The collision radius is 80% of beamrange, at most 160. Its strength is
                        // 0.1, scaled down linearly to 0 as the knockback length reaches 2.
                        CollisionRadiusPlayer(position, (int)(beamrange * 0.8f), 0.1f * MathHelper.Clamp(1f - Distance(Vector2.Zero, knockback) /2f, 0, 1), this);
                    }
                }
                base.Update();
            }
            public override string[] GetUpgradeStrings()
            {
                if (version == 0) return new string[] { "Gamma (Damaging)", "Alpha (Non-Damaging)" };
                else return base.GetUpgradeStrings();
            }
            public override int GetUpgradeVersionHard(int version, int upgradenum)
            {
                // Upgrade choice 0 becomes version 2 and choice 1 becomes version 0, the same
                // order as the labels above.
                int[] temptypes = new int[2] { 2, 0 };
                return temptypes[upgradenum];
            }
            void DrawLexem(SpriteBatch spriteBatch, Vector2 position, Texture2D[] texture, Color color, float scale)
            {
                // Frame index 0..15 while alive (row at y 513) and 16..31 while dying (next row).
                // Each 64-pixel cell is sampled as 62x62 with a 1-pixel inset.
                int f = (int)(animation * 16);
                float rotation = 0;
                Vector2 vscale = Vector2.One;
                if (animation > 1)
                {
                    rotation = (animation - 1) / 2f;
                    // Over the death range the body turns up to 0.5 radians and shrinks by 1 -
                    // t^5. For example t = 0.5 gives about 0.97, so nearly all of the shrink
                    // happens at the end.
                    vscale = new Vector2(1f - (float)Math.Pow((animation - 1), 5));
                }
                // spawnframe stretches the sprite from (0, 8), a tall sliver, to (1, 1) at 20.
                // Sprites facing right are flipped horizontally.
                DrawBasic(spriteBatch, texture[33], position, new Rectangle(f % 16 * 64 + 1, 513 + (f / 16) * 64, 62,62), rotation * direction, new Vector2(spawnframe / 20f, 8f - spawnframe/20f * 7f) * vscale * scale, color,
                    direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                DrawLexem(spriteBatch, position, texture, version > 0 ? Color.Green : Color.White, 1);
            }
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                // Writes state on the enemy itself so the editor preview shows it fully spawned
                // and unflipped.
                direction = (int)-1;
                spawnframe = 20;
                DrawLexem(spriteBatch, position, texture, version > 0 ? Color.Green : Color.White, size);
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                if (CutsceneMaster is Orzinav) return;
                // Only with a Boki player do the particles dim with knockback, reaching 0 at
                // length 5.
                float scale = 1 - (Distance(Vector2.Zero, knockback) / 5f);
                if (!(player is Boki)) scale = 1;
                scale = MathHelper.Clamp(scale, 0, 1);
                // Immediate sort mode is what lets the render-state blend function set after Begin
                // apply to the draws that follow.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
                if (version == 2)
                {
                    device.RenderState.BlendFunction = BlendFunction.Max;
                }
                // The first particle layer is left out on Shadow backgrounds. The second layer
                // below is drawn on every background.
                if (bg.backgroundType != BackgroundType.Shadow)
                {
                    for (int i = 0; i < darkparticles.Count(); i++)
                    {
                        DrawBasic(spriteBatch, texture[33], position + darkparticles[i].position, new Rectangle(512, 768, 256, 256), darkparticles[i].graphicangle, Vector2.One * darkparticles[i].size, new Color(1f, 1f, 1f, darkparticles[i].alpha * scale));
                    }
                }
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
                
                if (version < 2)
                {
                    device.RenderState.BlendFunction = BlendFunction.Max;
                }
                else
                {
                    device.RenderState.BlendFunction = BlendFunction.Add;
                }
                Color boxColor;
                if (bg.backgroundType != BackgroundType.Shadow) boxColor = Color.White;
                else boxColor = Color.White;
                for (int i = 0; i < darkparticles.Count(); i++)
                {
                    DrawBasic(spriteBatch, texture[33], position + darkparticles[i].position, new Rectangle(768, 768, 256, 256), darkparticles[i].graphicangle, Vector2.One * darkparticles[i].size, new Color(boxColor, darkparticles[i].alpha * scale));
                }

                spriteBatch.End();
                // Restores Add so that later drawing does not inherit this object's Max setting.
                device.RenderState.BlendFunction = BlendFunction.Add;

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
                if (version == 2)
                {
                    device.RenderState.BlendFunction = BlendFunction.Max;
                }
                enemyEffect.Begin();
                enemyEffect.CurrentTechnique.Passes[0].Begin();
                float gb = damagecolor / 255f;
                // The body pass uses gb for all three channels with zero alpha. It is drawn
                // through enemyEffect's first pass.
                DrawLexem(spriteBatch, position, texture, new Color(gb, gb, gb, 0), 1);
                enemyEffect.CurrentTechnique.Passes[0].End();
                enemyEffect.End();
                spriteBatch.End();
                if (version == 2)
                {
                    device.RenderState.BlendFunction = BlendFunction.Add;
                }
            }
        }

    }
}
