/*
 * Draws the Zerynex enemy as a stack of sprite-batch layers. For version 0 the chains are drawn
 * link by link first. The body then comes from sheets of 512-pixel frames: additive glow copies, a
 * tinted main pass, an optional version-2 or angry overlay, and finally a black silhouette. A
 * teleport value derived from teleportpercent runs through every layer: it pulls chain links
 * toward the body anchor at position plus (0,105) and shrinks all sprites to nothing. Each Begin
 * is closed by End before the next Begin, and effect passes open and close inside those pairs.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
    partial class Main : Microsoft.Xna.Framework.Game
    {
        //Zerynex
        public partial class Zerynex : Enemy
        {
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // When donotdraw is set, every layer is skipped, the chains included.
                if (donotdraw)
                {
                    return;
                }
                // teleport stays 0 unless teleporting. For teleportpercent in (0,1] it is 1 -
                // sin((t+1)·π/2), rising from near 0 to 1: at 0.5 it is 1 - sin(0.75π) ≈ 0.29, and
                // at 1 it is exactly 1. Every scale below is multiplied by (1 - teleport), so the
                // enemy shrinks to nothing as the value reaches 1.
                float teleport = 0;
                if (teleportpercent > 0)
                {
                    teleport = 1f - (float)Math.Sin((teleportpercent + 1f) * (float)Math.PI / 2f);
                }
                // Source rectangles on tex[3] for the chain links: s for even links, and st or sb
                // for the two kinds of odd link. All three share the origin below.
                Rectangle s = new Rectangle(149, 1548, 52, 74);
                Rectangle st = new Rectangle(189, 1548, 52, 74);
                Rectangle sb = new Rectangle(229, 1548, 52, 74);

                Vector2 origin = new Vector2(26, 29);
                if (version == 0)
                {
                    // Pass 0 is an additive glow behind the links, and pass 1 draws the links
                    // themselves with alpha blending. Pass 0 is skipped when there is nothing to
                    // glow, that is, neither teleport nor anger.
                    for (int ii = 0; ii < 2; ii++)
                    {
                        if (ii == 0 && teleportpercent == 0 && !angry)
                        {
                            continue;
                        }

                        Color color = GetDefaultColor();
                        // While teleporting, the links turn black, and their alpha 1 -
                        // 2·teleportpercent reaches zero at teleportpercent 0.5.
                        if (teleportpercent > 0)
                        {
                            color = new Color(0, 0, 0, 1f - teleportpercent * 2);
                        }

                        if (ii == 0)
                        {
                            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        }
                        else
                        {
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        }
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                        for (int i = 0; i < chains.Length; i++)
                        {
                            // Deferred sorting keeps call order, so three sweeps over each chain
                            // set the layering: ik 0 draws links with j%4 == 3, ik 1 all even
                            // links, ik 2 all odd links. Links with j%4 == 3 are therefore drawn
                            // twice, first as st beneath the even links and then as sb above them.
                            // The loop stops two short of the end because positions[j + 1] is read
                            // for the angle.
                            for (int ik = 0; ik < 3; ik++)
                            {
                                for (int j = (ik + 1) % 2; j < chains[i].positions.Length - 2; j++)
                                {
                                    if (ik == 0 && (j % 4 == 3) || ik == 1 && (j % 2 == 0) || ik == 2 && (j % 2 == 1))
                                    {
                                        Rectangle rect;
                                        // Example: j = 1 draws st in ik 2; j = 3 draws st in ik 0
                                        // and sb in ik 2; j = 0 and j = 2 draw s in ik 1.
                                        if (j % 2 == 0)
                                        {
                                            rect = s;
                                        }
                                        else
                                        {
                                            if (ik == 0 || j % 4 < 2)
                                            {
                                                rect = st;
                                            }
                                            else
                                            {
                                                rect = sb;
                                            }
                                        }
                                        // Each link points from its position toward the next one,
                                        // and the quarter turn subtracted when drawing aligns the
                                        // sprite with that direction. As teleport rises, each link
                                        // slides toward the body anchor.
                                        float angle = AngleTo(chains[i].positions[j], chains[i].positions[j + 1]);
                                        Vector2 pos = Vector2.Lerp(chains[i].positions[j], position + new Vector2(0, 105), teleport);

                                        if (ii == 0)
                                        {
                                            // Teleport glow: four magenta copies on a circle of
                                            // radius 5·(1 - teleport) that turns with frame.
                                            if (teleportpercent > 0)
                                            {
                                                for (int k = 0; k < 4; k++)
                                                {
                                                    Vector2 d2 = AngleToVector((float)Math.PI * 2 * k / 4 + frame / 10f) * (1f - teleport) * 5;
                                                    // j%4 < 2 flips the sprite horizontally, so the
                                                    // mirroring alternates every two links.
                                                    DrawBasic(spriteBatch, tex[3], pos + d2, rect, angle - (float)Math.PI / 2, Vector2.One * (1f - teleport), new Color(teleportpercent, 0, teleportpercent, 0), j % 4 < 2 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, origin);
                                                }
                                            }
                                            if (angry)
                                            {
                                                // Angry glow: four copies whose phase d in [0,1)
                                                // depends on k, the link index and frame. Each copy
                                                // fades toward transparent as d grows, so the glow
                                                // pulses along the chain. Inside this version-0
                                                // block the color is always the dark red and
                                                // distance is 1.
                                                for (int k = 0; k < 4; k++)
                                                {
                                                    float d = ((float)Math.PI * (k) + j / 6f + frame / 30f) % 1f;
                                                    if (version == 0)
                                                    {
                                                        color = new Color(128, (byte)0, (byte)0, (byte)0);
                                                    }
                                                    else
                                                    {
                                                        color = new Color(1f, 1f - d, 1f, 0f);
                                                    }
                                                    float distance = 1f + version / 2f;
                                                    color = Color.Lerp(color, Color.TransparentBlack, d);
                                                    Vector2 d2 = AngleToVector((float)Math.PI * (k) + j + frame / 10f) * (1f - teleport) * 5 * distance;
                                                    DrawBasic(spriteBatch, tex[3], pos + d2, rect, angle - (float)Math.PI / 2, Vector2.One * (1f - teleport), color, j % 4 < 2 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, origin);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Pass 1 draws each link once, in the color chosen
                                            // above.
                                            DrawBasic(spriteBatch, tex[3], pos, rect, angle - (float)Math.PI / 2, Vector2.One * (1f - teleport), color, j % 4 < 2 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, origin);
                                        }
                                    }
                                }
                            }
                        }

                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                        spriteBatch.End();
                    }
                }
                // Frames are counted from the animation's first frame in animtable, with animframe
                // starting at 1. Each texture holds a 4×4 grid of 512-pixel cells, 16 frames per
                // texture, so frame 21 is cell (1,1) of tex[1].
                var animationframe = (int)animtable[animation, 0] + (int)animframe - 1;
                var animationframex = (animationframe % 4);
                var animationframey = ((animationframe / 4) % 4);
                var animtexture = animationframe / 16;

                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                enemyEffect.Begin();
                enemyEffect.CurrentTechnique.Passes[0].Begin();
                // Angry aura: six body copies, each at phase d = i/6 + frame/30 wrapped to [0,1).
                // A copy circles at radius 5·distance and rises by up to 20·distance as d grows,
                // while fading to transparent, so the aura drifts upward and vanishes. It is dark
                // red for version 0, and otherwise a tint whose green fades with d.
                if (angry)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        float d = ((float)i / 6 + frame / 30f) % 1f;
                        Color color;
                        if (version == 0)
                        {
                            color = new Color(128, (byte)0, (byte)0, (byte)0);
                        }
                        else
                        {
                            color = new Color(1f, 1f - d, 1f, 0f);
                        }
                        float distance = 1f + version / 2f;
                        color = Color.Lerp(color, Color.TransparentBlack, d);
                        Vector2 offset = AngleToVector(MathHelper.ToRadians(i * brickheight + frame * 3)) * 5 * distance + new Vector2(0, -20) * d * distance;
                        // Body scale is (spawnframe/20, 8 - 7·spawnframe/20): (0, 8) at spawnframe
                        // 0, (0.5, 4.5) at 10 and (1, 1) at 20. The body therefore widens from a
                        // thin column while spawning; it is anchored at (256,400) of the cell.
                        DrawBasic(spriteBatch, tex[animtexture], RoundVector(position + new Vector2(0, 105)) + offset, new Rectangle(animationframex * 512, animationframey * 512, 512, 512), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * (1f - teleport), color, flipeffect, new Vector2(256, 400));
                    }
                }
                // Teleport aura: six magenta copies on a circle whose radius 20·(1 - teleport)
                // shrinks along with the body.
                if (teleportpercent > 0)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        Vector2 offset = AngleToVector(MathHelper.ToRadians(i * brickheight + frame * 3)) * (1f - teleport) * 20;
                        DrawBasic(spriteBatch, tex[animtexture], RoundVector(position + new Vector2(0, 105)) + offset, new Rectangle(animationframex * 512, animationframey * 512, 512, 512), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * (1f - teleport), new Color(teleportpercent, 0, teleportpercent, 0), flipeffect, new Vector2(256, 400));
                    }
                }
                enemyEffect.CurrentTechnique.Passes[0].End();
                enemyEffect.End();
                spriteBatch.End();

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                enemyEffectH.Begin();
                enemyEffectH.CurrentTechnique.Passes[0].Begin();
                // Main body tint passed through enemyEffectH: red with the default alpha for
                // version 0, and a fixed cyan-green for the other versions.
                Color color2;
                if (version == 0)
                {
                    color2 = new Color(1f, 0, 0, GetDefaultAlpha());
                }
                else
                {
                    color2 = new Color(0, 1f, 0.8f, 1f);
                }
                DrawBasic(spriteBatch, tex[animtexture], RoundVector(position + new Vector2(0, 105)), new Rectangle(animationframex * 512, animationframey * 512, 512, 512), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * (1f - teleport), color2, flipeffect, new Vector2(256, 400));
                enemyEffectH.CurrentTechnique.Passes[0].End();
                enemyEffectH.End();
                spriteBatch.End();
                // Version 2 adds a green additive overlay; for other versions, an angry enemy gets
                // a subtractive overlay instead.
                if (version == 2)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    enemyEffectH.Begin();
                    enemyEffectH.CurrentTechnique.Passes[0].Begin();
                    color2 = new Color(0, 1f, 0, GetDefaultAlpha());
                    DrawBasic(spriteBatch, tex[animtexture], RoundVector(position + new Vector2(0, 105)), new Rectangle(animationframex * 512, animationframey * 512, 512, 512), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * (1f - teleport), color2, flipeffect, new Vector2(256, 400));
                    enemyEffectH.CurrentTechnique.Passes[0].End();
                    enemyEffectH.End();
                    spriteBatch.End();
                }
                else if (angry)
                {
                    // Overlay strength oscillates with frame between 0 and 0.3·angrypercent, and
                    // above angrypercent 1 it is pulled toward 1.8. Example: angrypercent 1.5
                    // gives a base in [0, 0.45], lerped halfway toward 1.8.
                    float distance = ((float)Math.Sin(frame / 2f) * 0.5f + 0.5f) * angrypercent * 0.3f;
                    if (angrypercent > 1f)
                    {
                        distance = MathHelper.Lerp(distance, 1.8f, angrypercent - 1f);
                    }
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    // ReverseSubtract removes the drawn cyan from what is already on screen,
                    // leaving the body's red. A damagecolor near 256 fades this overlay out.
                    device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                    enemyEffectH.Parameters["alpha"].SetValue((1 - damagecolor / 256f) * distance);
                    enemyEffectH.Begin();
                    enemyEffectH.CurrentTechnique.Passes[0].Begin();
                    color2 = new Color(0f, 1f, 1f, GetDefaultAlpha());
                    DrawBasic(spriteBatch, tex[animtexture], RoundVector(position + new Vector2(0, 105)), new Rectangle(animationframex * 512, animationframey * 512, 512, 512), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * (1f - teleport), color2, flipeffect, new Vector2(256, 400));
                    enemyEffectH.CurrentTechnique.Passes[0].End();
                    enemyEffectH.End();
                    spriteBatch.End();
                    // The blend function stays set on the device and the alpha stays set on the
                    // effect, so both are reset for later draws.
                    device.RenderState.BlendFunction = BlendFunction.Add;
                    enemyEffectH.Parameters["alpha"].SetValue(1);
                }

                // A black silhouette with alpha 2·teleportpercent covers the body fully from
                // teleportpercent 0.5 onward. It is drawn last so it sits above every other layer.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                DrawBasic(spriteBatch, tex[animtexture], RoundVector(position + new Vector2(0, 105)), new Rectangle(animationframex * 512, animationframey * 512, 512, 512), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * (1f - teleport), new Color(0f,0f,0f,teleportpercent * 2f), flipeffect, new Vector2(256, 400));
                spriteBatch.End();
            }
        }
    }
}
