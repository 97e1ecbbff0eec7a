/*
 * Draws the Philyk enemy and runs its magma projectile. DrawSpecial tints the sprite by version,
 * draws the two tube tentacles behind or in front of the body, redraws additively while swimming
 * fast, and overlays three short bolts during animations 9 and 10. PhilykMagma is an enemy shot
 * that slows down over deceltime and then falls. It leaves all of its visuals to a ParticleSp,
 * since its own Draw is empty, splashes on terrain, and hurts the player, or enemies once it is
 * player-controlled.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace kitty
{
    public partial class Main
    {
        public partial class Philyk : Enemy
        {
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // Version 1 is tinted cyan and every other version red.
                Color lightningcolor;
                if (version == 1)
                {
                    lightningcolor = new Color(0, 1f, 1f);
                }
                else
                {
                    lightningcolor = new Color(1f, 0, 0);
                }
                if (tubes != null)
                {
                    foreach (Tentacle tube in tubes)
                    {
                        if (tube != null)
                        {
                            tube.particle.texture = texture[43];
                        }
                    }
                }
                
                
                int drawnframe = GetAnimFrame();
                Effect effect = enemyEffectH;
                if (shadowmetal)
                {
                    effect = invincEffectEnemy;
                }
                // When swimming fast, every other 3-frame block draws the body three times: once
                // alpha blended, then twice additively for a glow.
                bool doubledraw = swimmingboostpercent > 0.3f && frame % 6 < 3;
                for (int i = 0; i < (doubledraw ? 3 : 1); i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        if (i == 0)
                        {
                            tubes[j].particle.blendmode = SpriteBlendMode.AlphaBlend;
                        }
                        else
                        {
                            tubes[j].particle.blendmode = SpriteBlendMode.Additive;
                        }
                    }

                    // Back-layer tubes are drawn before the body and the rest after it, so the
                    // body sits between them.
                    for (int j = 0; j < 2; j++)
                    {
                        if (tubes[j].particle.backLayer)
                        {
                            tubes[j].particle.Draw(effect3d, cameramatrix, spriteBatch, Vector2.Zero);
                        }
                    }
                    if (i != 0)
                    {
                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    }
                    else
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    }
                    
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                    // Frames come from a 9-column grid of 112-pixel cells, so frame 10 is read at
                    // (112, 112). The scale is (spawnframe/20, 8 - 7 x spawnframe/20): at
                    // spawnframe 0 the sprite is a thin, tall line, and at 20 it is normal size.
                    DrawBasic(spriteBatch, texture[43], TruncVector(position), new Rectangle((drawnframe % 9) * 112, (drawnframe / 9) * 112, 112, 112),
                        angle + (float)Math.PI / 2, new Vector2(spawnframe / 20f, (8 - (spawnframe / 20f) * 7)), new Color(lightningcolor, i == 0 ? GetColorChangeAlpha() : 1), direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();

                    for (int j = 0; j < 2; j++)
                    {
                        if (!tubes[j].particle.backLayer)
                        {
                            tubes[j].particle.Draw(effect3d, cameramatrix, spriteBatch, Vector2.Zero);
                        }
                    }
                }


                // Animation 9 takes bolt progress straight from animframe; animation 10 maps its
                // frames onto 0.5 to 1.
                float lightningrad = 0;
                if (animationnum == 9)
                {
                    lightningrad = animframe / 2;
                }
                if (animationnum == 10)
                {
                    lightningrad = (animframe / animdata[animationnum, 1]) / 2 + 0.5f;
                }
                if (lightningrad > 0)
                {
                    // maxpow pushes the bolts from 30 out to 50 units away; minsize shrinks their
                    // thickness from full at progress 0.5 to zero at 1.
                    float maxpow = (float)Math.Sin(lightningrad * (float)Math.PI / 2);
                    float minsize = (float)Math.Min(2 - lightningrad * 2, 1);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    for (int i = 0; i < 3; i++)
                    {
                        // The three bolts point at 0, -0.5 and -1 radians and are mirrored as pi -
                        // s when direction > 0.
                        float s = 0f - i * 0.5f;
                        if (direction > 0)
                        {
                            s = ((float)Math.PI) - s;
                        }
                        Vector2 offset = AngleToVector(s) * (30 + maxpow * 20);
                        // Each bolt is a black pixel stretched slightly larger with a pale yellow
                        // one drawn over it, which gives it an outline.
                        DrawBasic(spriteBatch, whitepixel, TruncVector(position) + new Vector2(0, -20f) + offset, new Rectangle(0, 0, 2, 2), s, new Vector2(9.5f, 4 * minsize + 1.5f), new Color(0, 0, 0, 1f));
                        DrawBasic(spriteBatch, whitepixel, TruncVector(position) + new Vector2(0, -20f) + offset, new Rectangle(0, 0, 2, 2), s, new Vector2(8, 4 * minsize), new Color(1f, 1f, 0.5f, 1f));
                    }
                    spriteBatch.End();
                }
            }
           
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                // The editor preview uses cell 77, or 78 when the point, shifted by cameray into
                // world space, is under water in edit mode.
                int i = 77;
                if (IsUnderWater(position + new Vector2(0, cameray)) && editmode)
                {
                    i = 78;
                }

                DrawBasic(spriteBatch, texture[43], TruncVector(position), new Rectangle(i % 9 * 112, i / 9 * 112, 112, 112), 0,
                    Vector2.One * size, version == 1 ? new Color(0f, 1f, 1f) : new Color(1f, 0f, 0f), direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
            }
        }

        public class PhilykMagma : EnemyShot
        {
            float deceltime;
            float size;
            int time;
            /// <summary>
            /// This particle does all of the shot's drawing and is moved along with the shot every
            /// update.
            /// </summary>
            public ParticleSp fire;

            public PhilykMagma(Vector2 position, Vector2 speed, float deceltime, float size, Enemy owner)
            {
                this.position = position;
                this.speed = speed;
                this.deceltime = deceltime;
                this.size = size;
                this.owner = owner;

                fire = new ParticleSp(ParticleSpType.Water);
                // Moves the particle's source region 76 pixels down the sheet; Reflect moves it
                // back.
                fire.graphics.Y += 76;
                fire.position = position;
                fire.scale = new Vector2(2, 1) * size;
                fire.angle = AngleTo(Vector2.Zero, speed);

                time = 0;

                enemyshots.Add(this);
            }
            public override void Update()
            {
                Vector2 orig = position;
                // rad is time measured in units of deceltime. Speed scales from 1 down to 0.1 at
                // rad 1, and a downward pull of rad - 0.5 starts halfway. With deceltime 60, at
                // time 30 the shot moves at 0.55 x speed with no pull; at time 90 it moves at 0.1
                // x speed plus 1 down.
                float rad = (float)time / deceltime;
                float decel = 1 - MathHelper.Min(rad, 1) * 0.9f;
                float gravity = MathHelper.Max(rad - 0.5f, 0);
                position += speed * decel + new Vector2(0, 1) * gravity;

                // Terrain only stops the shot after rad 0.5; it then throws three splash particles
                // and is deleted.
                if (TerrainCheckCamera(position) && rad > 0.5f)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        ParticleSp particle = new ParticleSp(ParticleSpType.Water);
                        particle.position = position;
                        particle.speed = new Vector2(RandUnit(), -1 + RandUnit());
                        particle.graphics = fire.graphics;
                        particle.scale = new Vector2(1, 0.5f) * size;
                        particle.acceleration = new Vector2(0, 0.1f);
                        particle.deletetime = 1;
                    }
                    delete = true;
                }

                // && binds before ||, so the shot is deleted below playheight + 50 when not
                // looping, off screen when looping, or after rad 3 in either case.
                if (!loopvertically && position.Y > playheight + 50 || loopvertically && !OnScreen(position, brickheight) || rad > 3)
                {
                    delete = true;
                }

                time++;

                fire.position = position;
                // fire.speed is the step just taken; each update the angle turns a fifth of the
                // shortest way toward it.
                fire.speed = position - orig;
                fire.angle += MathHelper.WrapAngle(AngleTo(Vector2.Zero, fire.speed) - fire.angle) / 5f;
                // speedpercent is 1 when still and 0 once squared speed reaches 2, so the scale
                // runs from (1.5, 1.5) when slow to (2, 1) when fast, times size.
                float speedpercent = 1 - Math.Min(DistanceSq(Vector2.Zero, fire.speed) / 2f, 1);
                fire.scale = new Vector2(2 - speedpercent * 0.5f, 1 + speedpercent * 0.5f) * size;

                // While not player-controlled it hurts the player; once it is, it hits enemies
                // instead.
                if (!isPlayerControlled)
                {
                    CollisionRadiusPlayer(position, (int)(10 * size), 10, owner);
                }
                else
                {
                    CollisionRadiusEnemy(position, (int)(10 * size), 5, shotid, shottypes, false, 0.5f, Vector2.Zero);
                }
                
            }

            /// <summary>
            /// Sets the particle's deletetime to 1 and halves its speed and shrinks it, so the
            /// visual winds down once the shot is gone.
            /// </summary>
            public override void Delete()
            {
                fire.deletetime = 1;
                fire.speed /= 2;
                fire.scale /= 1.5f;
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }

            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                // Doubling deceltime and resetting time restart the shot at full speed with a
                // longer slowdown; the graphics shift undoes the one made in the constructor.
                deceltime *= 2;
                time = 0;
                fire.graphics.Y -= 76;

                base.Reflect(newshottype, reflectpoint);
            }
        }
    }
}
