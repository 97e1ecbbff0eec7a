/*
 * Draws the Dengrahx enemy, both in play and in the level editor. DrawSpecial first picks a shader
 * effect and begins a camera-space SpriteBatch. It then layers sprites cut from one sheet
 * (texture[37]), taking either the full pose path (back strip, chain, head, body, legs, rider) or
 * a single turning-body frame with a rider overlay. It closes and reopens the batch around the
 * chain particles, around the ride prompt (drawn with enemyEffect), and for an additive overlay
 * while a Savant player is entering. Every Begin in DrawSpecial is matched by an End before it
 * returns. DrawInEditor draws a still pose inside a batch the caller has already begun, and hands
 * that batch back in the state it found it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Dengrahx : Enemy
        {
            /// <summary>
            /// Maps (int)turnanimationtime to a body frame during a turn; -1 means the normal
            /// full-pose path is drawn instead. A frame n sits in a 3-column grid of 340x256 cells
            /// at (n%3*340, n/3*256), so frame 4 is read from (340, 256). The cast index must stay
            /// within 0..7.
            /// </summary>
            private static readonly int[] turnanim = new int[] { 0, 0, -1, 1, 2, 3, 4, 5 };
            /// <summary>
            /// Column (legx) and row (legy) of each of the 12 leg frames, indexed by
            /// (int)leganimation. The source rectangle is (col*256+1, 512+row*96+1, 254, 94), so
            /// frame 9 reads from (257, 705).
            /// </summary>
            private static readonly int[] legx = new int[] { 0, 1, 2, 3, 0, 1, 2, 3, 0, 1, 0, 1 };
            private static readonly int[] legy = new int[] { 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 3, 3 };

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // The sheet is taken once from the array on the first draw, and the chain particle
                // is given the same sheet.
                if (!settexture)
                {
                    this.texture = texture[37];
                    chain.particle.texture = texture[37];
                    settexture = true;
                }
                // Effect priority: shadowmetal wins; otherwise version above 0 on a non-Shadow
                // background uses TankEffect, and everything else uses enemyEffect.
                var effect = enemyEffect;
                if (shadowmetal)
                {
                    effect = invincEffectEnemy;
                }
                else if (version > 0 && bg.backgroundType != BackgroundType.Shadow)
                {
                    effect = TankEffect;
                    // anim climbs from 0 to 1 every 300 frames, e.g. frame 450 gives 0.5.
                    TankEffect.Parameters["anim"].SetValue(((frame / 300f) % 1f));
                    TankEffect.Parameters["alpha"].SetValue(1);
                }
                // Begin order is batch, effect, pass, and every close below ends them in the
                // reverse order before any other batch starts.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();
                // Anchor that every body-part offset below is added to.
                var i = Offset(position);
                SpriteEffects hflip;
                // Facing positive mirrors each sheet sprite; part offsets are mirrored separately
                // by multiplying by direction.
                if (this.direction > 0)
                {
                    hflip = SpriteEffects.FlipHorizontally;
                }
                else
                {
                    hflip = SpriteEffects.None;
                }
                // The full pose is drawn when not turning, or when the current turn frame is -1
                // (index 2 of turnanim).
                if (!turning || turnanim[(int)turnanimationtime] < 0)
                {
                    // Drawn first so it sits behind the body. The spawn scale (spawnframe/20, 8 -
                    // spawnframe/20*7) goes from a thin (0, 8) stretch at spawnframe 0 to (1, 1)
                    // at 20; at 10 it is (0.5, 4.5).
                    DrawBasic(spriteBatch, texture[37], i + Rot(new Vector2(direction * 30, 0)), new Rectangle(980, 704, 32, 256), this.angle,
                        new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7f), GetDefaultColor(), hflip);
                    if (chainattack)
                    {
                        // Chain links are split into two passes around the particles: this one
                        // draws pairs (0,1), (2,3), …, and the later loop draws (1,2), (3,4), ….
                        // Each link sits at its pair's midpoint, turned to the pair's angle minus
                        // 90° times direction. With 5 positions this pass draws 2 links and the
                        // later one 2.
                        for (int chainindex = 0; chainindex < chain.positions.Length - 1; chainindex += 2)
                        {
                            DrawBasic(spriteBatch, texture[37], (chain.positions[chainindex] + chain.positions[chainindex + 1]) / 2,
                                new Rectangle(582, 728, 28, 49), Main.AngleTo(chain.positions[chainindex], chain.positions[chainindex + 1]) - MathHelper.ToRadians(90) * direction,
                                new Vector2(0.8f, 1), Color.White);
                        }
                        // The particle draw takes effect3d and its own path, so the sprite batch
                        // and effect are closed first and reopened at the lines below with the
                        // same effect.
                        effect.CurrentTechnique.Passes[0].End();
                        effect.End();
                        spriteBatch.End();
                        chain.particle.Draw(effect3d, cameramatrix, spriteBatch, Vector2.Zero);
                        // Outside Mission mode the particles are drawn twice more, shifted by
                        // -playwidth and +playwidth.
                        if (gamemode != GameMode.Mission)
                        {
                            for (int p = -1; p < 2; p += 2)
                            {
                                chain.particle.Draw(effect3d, cameramatrix, spriteBatch, new Vector2(playwidth * p, 0));
                            }
                        }
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        effect.Begin();
                        effect.CurrentTechnique.Passes[0].Begin();
                        for (int chainindex = 1; chainindex < chain.positions.Length - 1; chainindex += 2)
                        {
                            DrawBasic(spriteBatch, texture[37], (chain.positions[chainindex] + chain.positions[chainindex + 1]) / 2,
                                new Rectangle(582, 728, 28, 49), Main.AngleTo(chain.positions[chainindex], chain.positions[chainindex + 1]) - MathHelper.ToRadians(90) * direction,
                                new Vector2(0.8f, 1), Color.White);
                        }
                        // Joints go on every chain position except the last, where the head is
                        // drawn.
                        for (int chainindex = 0; chainindex < chain.positions.Length - 1; chainindex++)
                        {
                            DrawBasic(spriteBatch, texture[37], chain.positions[chainindex],
                                new Rectangle(582, 778, 35, 35), 0, Vector2.One * 0.7f, Color.White);
                        }
                    }
                    // The head angle adds the flamethrower angle to the body angle.
                    float angle = this.angle + flamethrowerangle;
                    Vector2 headpos = DefaultHeadPos();
                    if (chainattack)
                    {
                        // During a chain attack the head is moved to the chain's end and turned
                        // along its last segment. The two points are swapped when facing negative
                        // so the mirrored sprite still points along the chain.
                        headpos = chain.positions[chain.positions.Length - 1];
                        float angle2;
                        if (direction > 0)
                        {
                            angle2 = Main.AngleTo(chain.positions[chain.positions.Length - 2], chain.positions[chain.positions.Length - 1]);
                        }
                        else
                        {
                            angle2 = Main.AngleTo(chain.positions[chain.positions.Length - 1], chain.positions[chain.positions.Length - 2]);
                        }
                        // Rotation blends in at twice the attack time and position at three times,
                        // each capped at 1. E.g. chainattacktime 0.25 gives 0.5 of the chain angle
                        // and 0.75 of the way to the chain end.
                        angle += angle2 * Math.Min(chainattacktime * 2, 1);
                        headpos = Vector2.Lerp(DefaultHeadPos(), headpos, Math.Min(chainattacktime * 3, 1));
                    }
                    var c = GetDefaultColor();
                    // While aichompdelay is positive the head flashes: yellow when charging flame,
                    // with alpha 0.8 - frac(delay*3)*0.8, or red otherwise, with alpha 0.5 -
                    // frac(delay*2)*0.5. Delay 0.1 while charging gives 0.8 - 0.3*0.8 = 0.56.
                    if (aichompdelay > 0)
                    {
                        if (aichargingflame)
                        {
                            c = new Color(1, 1, 0, 0.8f - aichompdelay * 3 % 1 * 0.8f);
                        }
                        else
                        {
                            c = new Color(1, 0, 0, 0.5f - aichompdelay * 2 % 1 * 0.5f);
                        }
                    }
                    // Head frames are 128-pixel cells in the row at y 896, chosen by headframe.
                    DrawBasic(spriteBatch, texture[37], headpos,
                        new Rectangle(headframe * 128, 896, 128, 128), angle,
                        new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7f), c, hflip);
                    DrawBasic(spriteBatch, texture[37], i,
                        new Rectangle(640, 704, 340, 256), this.angle,
                        new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7f), GetDefaultColor(), hflip);
                    // Legs hang 71 pixels below the anchor, and that offset turns with the body
                    // angle.
                    DrawBasic(spriteBatch, texture[37], i + RotateVectorAroundPoint(new Vector2(0, 71), Vector2.Zero, this.angle),
                    new Rectangle(legx[(int)leganimation] * 256 + 1, 512 + legy[(int)leganimation] * 96 + 1, 254, 94), this.angle,
                        new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7f), GetDefaultColor(), hflip);
                    // -1 means not ridable and nothing is drawn; 0 means ridable but idle and 1
                    // means controlled. The value picks the 64-pixel cell at x 800 or 864.
                    int ridemove = -1;
                    if (ridable && IsControlled())
                    {
                        ridemove = 1;
                    }
                    else if (ridable)
                    {
                        ridemove = 0;
                    }
                    if (ridemove >= 0)
                    {
                        DrawBasic(spriteBatch, texture[37], i + RotateVectorAroundPoint(new Vector2(direction * 135, 49), Vector2.Zero, this.angle),
                            new Rectangle(800 + ridemove * 64, 960, 64, 64), this.angle,
                            new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7f), GetDefaultColor(), hflip);
                    }
                }
                else
                {
                    // Turning path: a single whole-body frame replaces the separate head, body and
                    // legs.
                    int anim = turnanim[(int)turnanimationtime];
                    var afterspawnscale = new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7f);
                    DrawBasic(spriteBatch, texture[37], i,
                        new Rectangle(anim % 3 * 340, anim / 3 * 256, 340, 256), this.angle,
                        afterspawnscale, GetDefaultColor(), hflip);
                    // The rider overlay is drawn only when controlled. Each turn frame has its own
                    // source rectangle and offset, and the offset's X is mirrored by direction.
                    if (ridable && IsControlled())
                    {
                        Rectangle r;
                        Vector2 mult;
                        switch (anim)
                        {
                            case 0:
                                r = new Rectangle(978, 961, 9, 16);
                                mult = new Vector2(149, 51);
                                break;
                            case 1:
                                r = new Rectangle(990, 959, 15, 19);
                                mult = new Vector2(135, 49);
                                break;
                            case 2:
                                r = new Rectangle(1008, 959, 14, 21);
                                mult = new Vector2(128, 51);
                                break;
                            case 3:
                                r = new Rectangle(946, 982, 18, 19);
                                mult = new Vector2(113, 49);
                                break;
                            case 4:
                                r = new Rectangle(965, 981, 58, 21);
                                mult = new Vector2(95, 51);
                                break;
                            case 5:
                                r = new Rectangle(942, 1002, 81, 21);
                                mult = new Vector2(22, 52);
                                break;
                            // anim here is one of 0..5, since -1 goes to the full-pose path; the
                            // default gives an empty rectangle at zero offset.
                            default:
                                r = Rectangle.Empty;
                                mult = Vector2.Zero;
                                break;
                        }
                        DrawBasic(spriteBatch, texture[37], i + RotateVectorAroundPoint(mult * new Vector2(direction, 1), Vector2.Zero, this.angle),
                            r, this.angle,
                            afterspawnscale, GetDefaultColor(), hflip);
                    }
                }
                // Records whether the prompt branch already closed the batch, so the batch is not
                // ended twice below.
                bool drewprompt = false;
                // The ride prompt shows only when ridable, not entering (enteringanimation < 0),
                // not in Mission edit mode, and the player controls no enemy.
                if (ridable && enteringanimation < 0)
                {
                    if (!(gamemode == GameMode.Mission && editmode) && player.enemycontrolling == null)
                    {
                        // The current effect is closed and the batch reopened with enemyEffect, so
                        // the prompt does not get the tank or invincible shading.
                        effect.CurrentTechnique.Passes[0].End();
                        effect.End();
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                        // Blinks during the first 8 frames of every 50, two frames on and two off,
                        // so frames 0, 1, 4 and 5 of each cycle.
                        var blink = frame % 50 < 8 && frame % 4 < 2;
                        // The absolute triangle wave times 8, capped at 1, stays at 1 most of the
                        // time and dips to 0 briefly near each zero crossing, squashing the
                        // prompt.
                        float wmult = TriangleWaveCos(frame / 30f);
                        wmult = Math.Abs(wmult * 8);
                        wmult = MathHelper.Min(wmult, 1);
                        if (player is Boki)
                        {
                            // X bobs between 80 and 82 in direction every 20 frames; a Boki player
                            // gets a different source cell.
                            DrawBasic(spriteBatch, particlegraphics, TruncVector(position) +
                                new Vector2(direction * (80 + 2 * (frame / 20 % 2)), -65), new Rectangle(950, (blink ? 128 : 64), 74, 34),
                                0, new Vector2(1, wmult), Color.White);
                        }
                        else
                        {
                            DrawBasic(spriteBatch, particlegraphics, TruncVector(position) +
                                new Vector2(direction * (80 + 2 * (frame / 20 % 2)), -65), new Rectangle(946, 265 + (blink ? 50 : 0), 77, 40),
                                0, new Vector2(1, wmult), Color.White);
                        }
                        var pos = new Vector2(direction * (80 + 2 * (frame / 20 % 2)), -35);
                        if (direction > 0)
                        {
                            pos.X -= 10;
                        }
                        // The pointer is turned 90°, so a vertical flip in source space shows as a
                        // horizontal mirror on screen when facing negative.
                        DrawBasic(spriteBatch, particlegraphics, TruncVector(position) + pos, new Rectangle(950, (blink ? 128 : 64) + 34, 74, 30),
                            MathHelper.Pi / 2, new Vector2(wmult, 1), Color.White, direction > 0 ? SpriteEffects.None : SpriteEffects.FlipVertically);
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                        spriteBatch.End();
                        drewprompt = true;
                    }
                }
                // If the prompt was drawn the batch is already closed; otherwise it is closed
                // here.
                if (!drewprompt)
                {
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();
                }
                // Additive overlay of five lines with noisy bars, drawn while a Savant player is
                // entering.
                if (enteringanimation > 0 && player is Savant)
                {
                    // Seeded from frame/23, so the noise pattern holds for 23 frames and then
                    // changes. The Next calls only advance the generator before the values are
                    // used.
                    Random ran = new Random((frame / 23) * 31);
                    ran.Next(0, 65536);
                    ran.Next(0, ran.Next(0, 65535) + 1);
                    ran.Next(0, ran.Next(0, 65535) + 1);
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    for (int l = 0; l < 5; l++)
                    {
                        float per = enteringanimation * 10 - l;
                        per = MathHelper.Clamp(per * 1.5f, 0, 1);
                        // The fade is clamp(2 - 3*enteringanimation): full up to 1/3 and gone at
                        // 2/3, e.g. 0.5 at enteringanimation 0.5.
                        float per2 = MathHelper.Clamp(3 - enteringanimation * 3 - 1, 0, 1);
                        var add = Vector2.Zero;
                        var pos1 = Vector2.Zero;
                        if (l == 0)
                        {
                            pos1 = new Vector2(30, -90);
                            add = new Vector2(20, -20);
                        }
                        else if (l == 3)
                        {
                            pos1 = new Vector2(20, -70);
                            add.X = 20;
                        }
                        else if (l == 2)
                        {
                            pos1 = new Vector2(-30, -50);
                            add = new Vector2(-100, 0);
                        }
                        else if (l == 1)
                        {
                            pos1 = new Vector2(-20, -110);
                        }
                        else
                        {
                            pos1 = new Vector2(-30, -90);
                            add.X = -70;
                        }

                        // Walks diagonally from pos1 toward the centre until |X| is at most 1,
                        // moving one pixel in Y per step. (30,-90) ends at (1,-61).
                        var lstart = pos1;
                        while (Math.Abs(lstart.X) > 1)
                        {
                            lstart += new Vector2(-Math.Sign(lstart.X), 1);
                        }
                        // The bar's side comes from pos1's X before add is applied.
                        var cdir = Math.Sign(pos1.X);
                        pos1 += add;
                        lstart += add;
                        // At per 0 the line collapses onto pos1, and it reaches full length as per
                        // reaches 1.
                        lstart = Vector2.Lerp(lstart, pos1, 1 - per);
                        if (direction < 0)
                        {
                            pos1.X = -pos1.X;
                            lstart.X = -lstart.X;
                            cdir = -cdir;
                        }
                        if (per > 0)
                        {
                            DrawLine(spriteBatch, pos1 + position, lstart + position, new Color(1, 0, 1, per2), new Color(1, 1, 1, per2));
                        }
                        int colorradius = ran.Next(40, brickheight);
                        if (l == 3)
                        {
                            colorradius += 30;
                        }
                        colorradius = (int)(colorradius * per);
                        if (per > 0)
                        {
                            DrawLine(spriteBatch, pos1 + position, pos1 + position + new Vector2(colorradius * cdir, 0),
                                new Color(1, 0, 1, per2), new Color(1, 1, 1, per2));
                        }
                        // Noise band along the bar in 2-pixel steps, with three rows, each drawn
                        // on a coin flip as a magenta block beside a white one. When cdir is
                        // negative it is shifted left by colorradius-2 so it runs back along the
                        // bar.
                        for (int o = 0; o < colorradius - 3; o += 2)
                        {
                            int ox = (int)(pos1.X + o + position.X);
                            int oy = (int)(pos1.Y + position.Y) - 9;
                            if (cdir < 0)
                            {
                                ox -= colorradius - 2;
                            }
                            for (int p = 0; p < 3; p++)
                            {
                                if (ran.Next(0, 2) == 0)
                                {
                                    spriteBatch.Draw(whitepixel, new Rectangle(ox + 2, oy + p * 2, 2, 3), new Color(1, 0, 1, per2));
                                    spriteBatch.Draw(whitepixel, new Rectangle(ox, oy + p * 2, 2, 3), new Color(1, 1, 1, per2));
                                }
                            }
                        }
                    }
                    spriteBatch.End();
                }
            }
            /// <summary>
            /// The caller has already begun a batch with effect. When TankEffect applies, that
            /// batch is closed, the parts are drawn with TankEffect, and the caller's batch and
            /// effect are restarted without a camera matrix. TankEffect parameters are fixed (anim
            /// 0.6, hixantpercent 0) for a still image. Every part is scaled by size and drawn
            /// white, with no spawn stretch.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                SpriteEffects hflip;
                if (this.direction > 0)
                {
                    hflip = SpriteEffects.FlipHorizontally;
                }
                else
                {
                    hflip = SpriteEffects.None;
                }
                TankEffect.Parameters["anim"].SetValue(0.6f);
                TankEffect.Parameters["alpha"].SetValue(1);
                TankEffect.Parameters["hixantpercent"].SetValue(0);
                if (version > 0 && bg.backgroundType != BackgroundType.Shadow && !shadowmetal)
                {
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    TankEffect.Begin();
                    TankEffect.CurrentTechnique.Passes[0].Begin();
                }
                // Ridable variants show the back strip; others show the head at a fixed offset
                // (67, -55) times size.
                if (ridable)
                {
                    DrawBasic(spriteBatch, texture[37], position + Rot(new Vector2(direction * 30, 0) * size), new Rectangle(980, 704, 32, 256), angle, Vector2.One * size, Color.White, hflip);
                }
                else
                {
                    DrawBasic(spriteBatch, texture[37], position + new Vector2(direction * 67, -55) * size, new Rectangle(headframe * 128, 896, 128, 128), 0, Vector2.One * size, Color.White, hflip);
                }
                DrawBasic(spriteBatch, texture[37], position, new Rectangle(640, 704, 340, 256), angle, Vector2.One * size, Color.White, hflip);
                DrawBasic(spriteBatch, texture[37], position + RotateVectorAroundPoint(new Vector2(0, 71), Vector2.Zero, angle) * size,
                    new Rectangle(legx[(int)leganimation] * 256 + 1, 512 + legy[(int)leganimation] * 96 + 1, 254, 94), angle, Vector2.One * size, Color.White, hflip);
                if (version > 0 && bg.backgroundType != BackgroundType.Shadow && !shadowmetal)
                {
                    TankEffect.CurrentTechnique.Passes[0].End();
                    TankEffect.End();
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                }
            }
        }
    }
}
