/*
 * Drawing for the Satan shot, whose effect advances through Step one stage at a time via NextStep,
 * with percent as progress within a stage. Draw layers the frame: at end it fades the render
 * target out additively, and at death it redraws the target plus an Exgal's death particles. It
 * then draws three orbiting spell circles and a central circle subtracted from the scene, sized by
 * step and percent. The blend function and the shader's hixantPercent are changed mid-draw and
 * restored at the end.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    #region Satan
    public partial class Main
    {
        public partial class Satan : PlayerShot
        {
            /// <summary>
            /// Stages in order; NextStep moves to the value one higher, so the order of these
            /// members is the order of play.
            /// </summary>
            public enum Step
            {
                chargeup,
                appear,
                spellcirclegrowing,
                spellcircleexpanding,
                portalexpanding,
                portalfull,
                death,
                destroy,
                end
            }

            /// <summary>
            /// Advance one stage and reset frame and percent so each stage's timing starts from
            /// zero.
            /// </summary>
            private void NextStep()
            {
                step = (Step)(int)(step) + 1;
                frame = 0;
                percent = 0;
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                // Final fade: the render target is added twice at alpha (1-percent)^3, e.g. 0.125
                // at percent 0.5.
                if (step == Step.end)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                    spriteBatch.Draw(target.GetTexture(), new Rectangle(0, 0, screenwidth, screenheight), new Color(1f, 1f, 1f, (float)Math.Pow(1 - percent, 3)));
                    spriteBatch.Draw(target.GetTexture(), new Rectangle(0, 0, screenwidth, screenheight), new Color(1f, 1f, 1f, (float)Math.Pow(1 - percent, 3)));
                    spriteBatch.End();
                }
                // Death: draw the captured target opaque, then the death particles of the last
                // Exgal in the enemy list, with hixantPercent at 1 for these and the circles
                // below.
                if (step == Step.death)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    spriteBatch.Draw(target.GetTexture(), new Rectangle(0, 0, screenwidth, screenheight), Color.White);
                    spriteBatch.End();

                    effect3d.Parameters["hixantPercent"].SetValue(1);
                    Exgal ex = null;
                    for (int i = 0; i < Main.enemies.Count(); i++)
                    {
                        if (Main.enemies[i] is Exgal)
                            ex = Main.enemies[i] as Exgal;
                    }

                    if (ex != null)
                    {
                        if (ex.deathparticles != null)
                        {
                            foreach (Exgal.DeathParticle p in ex.deathparticles)
                            {
                                p.p.Draw(effect3d, cameraMatrix, spriteBatch, Vector2.Zero);
                            }
                        }
                    }
                }
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Color co;
                        if (i == 0)
                            co = new Color(1f, 0f, 0.5f);
                        else if (i == 1)
                            co = new Color(1f, 0.2f, 0f);
                        else
                            co = new Color(1f, 0f, 0f);
                        // Circle scale by step: growing eases 0 to 1, expanding shrinks 1 to 0.5,
                        // and portalexpanding starts at 0.5, peaks near 1.06 at percent 0.5 and
                        // falls to 0. Any other step gives 0 and skips drawing. The result is
                        // halved.
                        float pergot = 0;
                        if (step == Step.spellcirclegrowing)
                            pergot = (float)Math.Sin(percent * Math.PI / 2f);
                        if (step == Step.spellcircleexpanding)
                            pergot = 1f - percent / 2f;
                        if (step == Step.portalexpanding)
                            pergot = (0.5f + (float)Math.Sin(percent * Math.PI / 2f) * 1f) * (1 - percent * percent * percent);
                        pergot /= 2f;
                        if (pergot > 0)
                        {
                            // Three copies 120 degrees apart, rotating with spellcircleangle at
                            // portalradius from the center.
                            Vector2 offset = position + AngleToVector(i * MathHelper.ToRadians(120f) - spellcircleangle) * portalradius;
                            spriteBatch.Draw(spellcircles, offset, new Rectangle(1025, 1537, 510, 510), co, spellcircleangle, Vector2.One * 255f, pergot, SpriteEffects.None, 0);
                            spriteBatch.Draw(spellcircles, offset, new Rectangle(1537, 1537, 510, 510), Color.White, spellcircleangle, Vector2.One * 255f, pergot, SpriteEffects.None, 0);
                        }
                    }
                    spriteBatch.End();

                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                    // ReverseSubtract: these sprites are subtracted from what is already drawn,
                    // darkening the portal area.
                    device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                    // Portal scale goes 0 to 1 while the spell circle expands, 1 to 2 while the
                    // portal expands, and stays 2 when full or at death, then is multiplied by
                    // 0.45.
                    float drawn = 0;
                    if (step == Step.spellcircleexpanding)
                        drawn = (float)Math.Pow(Math.Sin(percent * Math.PI / 2f), 2);
                    if (step == Step.portalexpanding)
                        drawn = (float)(Math.Sin(percent * Math.PI / 2f)) + 1;
                    if (step == Step.portalfull)
                        drawn = 2;
                    if (step == Step.death)
                        drawn = 2;

                    drawn *= 0.45f;
                    if (drawn > 0)
                    {
                        byte dra = 255;
                        if (step == Step.death)
                            dra = 128;
                        // The second pass is larger: when full it is 0.9 plus 1.8·sin(π/4), about
                        // 2.17. During portalexpanding it grows only after percent 0.5.
                        for (int i = 0; i < 2; i++)
                        {
                            spriteBatch.Draw(spellcircles, position, new Rectangle(1025, 1537, 510, 510), new Color(0, 70, 70, dra), spellcircleangle / 2, Vector2.One * 255f, drawn, SpriteEffects.None, 0);
                            spriteBatch.Draw(spellcircles, position, new Rectangle(1537, 1537, 510, 510), new Color(200, 200, 200, dra), spellcircleangle / 2, Vector2.One * 255f, drawn, SpriteEffects.None, 0);
                            if (step == Step.portalexpanding)
                            {
                                if (percent > 0.5f)
                                {
                                    drawn += (float)(Math.Sin((percent - 0.5f) * Math.PI / 2) * 1.8f);
                                }
                            }
                            if (step == Step.portalfull || step == Step.death)
                            {
                                drawn += (float)(Math.Sin(MathHelper.PiOver4) * 1.8f);
                            }
                        }
                    }
                }
                spriteBatch.End();

                // Restore the device blend function and the shader parameter so later draws are
                // unaffected.
                device.RenderState.BlendFunction = BlendFunction.Add;
                effect3d.Parameters["hixantPercent"].SetValue(0);

                if (step == Step.death)
                {
                    foreach (Particle3D p in tentacles)
                    {
                        p.Draw(effect3d, cameraMatrix, spriteBatch, Vector2.Zero);
                    }
                }
            }

            /// <summary>
            /// No collision response.
            /// </summary>
            public override void Collision(bool isenemy)
            {

            }
        }
    }
    #endregion
}
