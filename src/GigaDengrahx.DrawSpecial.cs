/*
 * Draws the boss in a chain of SpriteBatch passes, switching among the fx, TankEffect, savant and
 * enemy effects and feeding them extra textures through device slots 1 and 2. When isInside is
 * set, an interior view replaces everything else: the background pass draws a black screen, the
 * room, particles, lightning, the core and a glass panel that can shatter, and the method returns
 * in either pass. Otherwise the background pass draws a rear piece and, once faceended holds, the
 * barrier rings, joint segments, mouth halves and chain mouths; the foreground pass draws the
 * barrier, those head parts while the face holds, the body pieces, sparks and bone pieces. Fields
 * such as frame, teleportpercent and the barrier destruction percent drive every offset, alpha and
 * animation, and every exit after a slot is bound clears both slots.
 */
using System.Linq;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class GigaDengrahx : Enemy
        {
            /// <summary>
            /// isInBackground selects the layer this call draws: the background call draws the rear
            /// piece and, only when faceended holds, the barrier and head as well; the foreground
            /// call draws the barrier, the head while the face holds, the body pieces, sparks and
            /// bone pieces. tex is indexed up to 3 and texture up to 37, and each chain that gets
            /// drawn needs two or more positions because its mouth angle reads the last two.
            /// </summary>
            public override void DrawSpecial(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture, Microsoft.Xna.Framework.Matrix cameramatrix, bool isInBackground)
            {
                // The eyeball's target marker comes first whenever an eyeball exists, in either
                // pass and even when inside or broken, in its own camera-space batch.
                if (eyeball != null)
                {
                    // targetsizeoverride follows the eyeball's teleport magnitude: eyeballteleport
                    // of 1 or -1 gives 8, 0.5 gives 4 and 0 gives 0; it is set just before
                    // DrawTarget receives this instance.
                    targetsizeoverride = System.Math.Abs(eyeballteleport) * 8;
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                    DrawTarget(spriteBatch, this, eyeball.position + new Microsoft.Xna.Framework.Vector2(7f, 7f), false);
                    spriteBatch.End();
                }
                // Baseline fx parameters picked by version. Later blocks overwrite single ones
                // (the interior view resets several, and the front mouth and bone batches set
                // texpercent), and since fx keeps its parameter values between calls, these lines
                // also undo what the previous call left behind.
                if (version > 0)
                {
                    fx.Parameters["super"].SetValue(1);
                    fx.Parameters["unsuper"].SetValue(0);
                    fx.Parameters["scroll"].SetValue(new Microsoft.Xna.Framework.Vector2(0.5f, 1));
                    fx.Parameters["texpercent"].SetValue(0.7f);
                }
                else
                {
                    fx.Parameters["super"].SetValue(0);
                    fx.Parameters["unsuper"].SetValue(0.3f);
                    fx.Parameters["scroll"].SetValue(new Microsoft.Xna.Framework.Vector2(0, 1));
                    fx.Parameters["texpercent"].SetValue(0.2f);
                }
                // The interior view replaces the whole exterior drawing: whichever pass runs, the
                // method returns at the end of this block, and only the background pass draws
                // anything inside it.
                if (isInside)
                {
                    if (isInBackground)
                    {
                        // This batch has no camera matrix, so the black rectangle covers the whole
                        // screen in screen pixels, over whatever was drawn before it.
                        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None);
                        spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(0, 0, screenwidth, screenheight), Microsoft.Xna.Framework.Graphics.Color.Black);
                        spriteBatch.End();
                        // dist is the world-space center of GetInsideRect and anchors every
                        // interior sprite through fixed offsets.
                        Microsoft.Xna.Framework.Vector2 dist = new Microsoft.Xna.Framework.Vector2(GetInsideRect().Center.X, GetInsideRect().Center.Y);
                        // With version above 0 the room sprite runs through fx with stainedglass
                        // in slot 2; animation here advances by 1/1600 per frame and wraps at 10,
                        // so frame 8000 gives 5.
                        if (version > 0)
                        {
                            fx.Parameters["animation"].SetValue(frame / 1600f % 10);
                            fx.Parameters["super"].SetValue(0.5f);
                            fx.Parameters["unsuper"].SetValue(0);
                            fx.Parameters["scroll"].SetValue(new Microsoft.Xna.Framework.Vector2(0.1f, 1));
                            fx.Parameters["texpercent"].SetValue(0.7f);
                            fx.Parameters["teleportpercent"].SetValue(0);
                            fx.Parameters["hixantpercent"].SetValue(0);
                            device.Textures[2] = stainedglass;
                            spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                            fx.Begin();
                            fx.CurrentTechnique.Passes[0].Begin();
                            // The room sprite's top-left sits at (-293, -283) from dist; the
                            // unshaded branch below draws the same region at the same place.
                            spriteBatch.Draw(tex[3], dist + new Microsoft.Xna.Framework.Vector2(-293, -283), new Microsoft.Xna.Framework.Rectangle(443, 462, 582, 542), Microsoft.Xna.Framework.Graphics.Color.White);
                            fx.CurrentTechnique.Passes[0].End();
                            fx.End();
                            spriteBatch.End();
                            // The batch is reopened without fx so the black square below is drawn
                            // plain; both branches leave one camera-space batch open for it.
                            spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                        }
                        else
                        {
                            spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                            spriteBatch.Draw(tex[3], dist + new Microsoft.Xna.Framework.Vector2(-293, -283), new Microsoft.Xna.Framework.Rectangle(443, 462, 582, 542), Microsoft.Xna.Framework.Graphics.Color.White);
                        }
                        // A black square brickheight on each side, placed 2 pixels left of and 2
                        // pixels above the room sprite's corner.
                        spriteBatch.Draw(whitepixel, dist + new Microsoft.Xna.Framework.Vector2(-295, -285), new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, brickheight, brickheight)), Microsoft.Xna.Framework.Graphics.Color.Black);
                        spriteBatch.End();
                        // Positive particles are drawn additively and rotated about their own
                        // rectangle's center; integer halving means a 15-pixel-wide rect pivots at
                        // 7.
                        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                        for (int i = 0; i < positiveparticles.Count(); i++)
                        {
                            spriteBatch.Draw(particlegraphics, positiveparticles[i].position, new Microsoft.Xna.Framework.Rectangle?(positiveparticles[i].rect), positiveparticles[i].color, positiveparticles[i].angle, new Microsoft.Xna.Framework.Vector2((float)(positiveparticles[i].rect.Width / 2), (float)(positiveparticles[i].rect.Height / 2)), positiveparticles[i].scale, positiveparticles[i].flip, 0f);
                        }
                        for (int i = 0; i < positivelightning.Count(); i++)
                        {
                            positivelightning[i].Draw(spriteBatch, particlegraphics, Microsoft.Xna.Framework.Vector2.Zero);
                        }
                        spriteBatch.End();
                        // While ReverseSubtract is set, the additive draws subtract their color
                        // from what is already on screen, so negative lightning darkens instead of
                        // brightening; the function goes back to Add after End so later batches
                        // blend normally.
                        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                        device.RenderState.BlendFunction = Microsoft.Xna.Framework.Graphics.BlendFunction.ReverseSubtract;
                        for (int i = 0; i < negativelightning.Count(); i++)
                        {
                            negativelightning[i].Draw(spriteBatch, particlegraphics, Microsoft.Xna.Framework.Vector2.Zero);
                        }
                        spriteBatch.End();
                        device.RenderState.BlendFunction = Microsoft.Xna.Framework.Graphics.BlendFunction.Add;
                        // The core draws itself between the lightning and the glass panel, so the
                        // panel lies over it; it receives the same arguments this method got.
                        core.DrawSpecial2(spriteBatch, texture, shottexture, cameramatrix, isInBackground);
                        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                        // The intact panel is one sprite from the tex[3] region at x 530; once
                        // glassbroken is set it is replaced by 300 fragments of that region.
                        if (glassbroken == false)
                            spriteBatch.Draw(tex[3], dist + new Microsoft.Xna.Framework.Vector2(-252, -204), new Microsoft.Xna.Framework.Rectangle(530, 0, 494, 146), Microsoft.Xna.Framework.Graphics.Color.White);
                        else
                        {
                            // center is the panel's middle: half of 494 by 146 moves the (-252,
                            // -204) corner by (247, 73), giving dist plus (-5, -131).
                            Microsoft.Xna.Framework.Rectangle screen = new Microsoft.Xna.Framework.Rectangle(530, 0, 494, 146);
                            Microsoft.Xna.Framework.Vector2 center = dist + new Microsoft.Xna.Framework.Vector2(-252 + screen.Width / 2, -204 + screen.Height / 2);
                            // The fixed seed 139 yields the same fragment layout on every frame,
                            // so only glassbreakpercent animates them; the count and order of the
                            // r calls below define that layout, and adding or reordering a call
                            // reshuffles every fragment.
                            System.Random r = new System.Random(139);
                            for (int i = 0; i < 300; i++)
                            {
                                // Each fragment starts at a panel-local corner with X below 489
                                // and Y below 141, since Next excludes its upper bound.
                                Microsoft.Xna.Framework.Rectangle destrect = new Microsoft.Xna.Framework.Rectangle(r.Next(0, screen.Width - 5), r.Next(0, screen.Height - 5), 0, 0);
                                // Width is random up to the space right of X, capped at 20 pixels.
                                destrect.Width = r.Next(0, screen.Width - destrect.X);
                                if (destrect.Width > 20)
                                    destrect.Width = 20;
                                destrect.Height = r.Next(0, screen.Width - destrect.X);
                                if (destrect.Height > 20)
                                    destrect.Height = 20;
                                // These clips keep the fragment inside the panel: one at Y 135
                                // with height 20 is cut to 11, since 146 - 135 = 11.
                                if (destrect.X + destrect.Width > screen.Width)
                                    destrect.Width = screen.Width - destrect.X;
                                if (destrect.Y + destrect.Height > screen.Height)
                                    destrect.Height = screen.Height - destrect.Y;
                                // Shift from panel-local to texture coordinates so the fragment
                                // reads its own patch of tex[3].
                                destrect.X += screen.X;
                                destrect.Y += screen.Y;

                                // shiftamount is the fragment's travel: glassbreakpercent 0.5 with
                                // a random 0.4 gives 0.5 * 1.6 - 0.1 = 0.7. The -0.1 bias, clamped
                                // at 0, keeps fragments still early on: at 0.04 even the largest
                                // factor 2.2 gives 0.088 - 0.1, clamped to 0.
                                float shiftamount = glassbreakpercent * ((float)r.NextDouble() * 1f + 1.2f) - 0.1f;
                                if (shiftamount < 0)
                                    shiftamount = 0;

                                // The fragment moves straight up from the panel center by up to
                                // 150 times shiftamount, the share set by another random draw; a
                                // shift of 0.7 with a draw of 0.5 lifts it 52.5 pixels.
                                Microsoft.Xna.Framework.Vector2 pos = center + new Microsoft.Xna.Framework.Vector2(0, (float)r.NextDouble()) * shiftamount * -150;
                                // Alongside a random value within plus or minus glassbreakpercent
                                // and the vector (1, 1 - shiftamount), 0.3 for a shift of 0.7, the
                                // color alpha is the sine of a random share of glassbreakpercent *
                                // 90, so at glassbreakpercent 0 every fragment has alpha 0.
                                DrawBasic(spriteBatch, tex[3], pos, destrect, ((float)r.NextDouble() * 2f - 1) * glassbreakpercent, new Microsoft.Xna.Framework.Vector2(1, 1f - shiftamount), new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, (float)System.Math.Sin(r.NextDouble() * glassbreakpercent * 90f)), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, new Microsoft.Xna.Framework.Vector2(screen.X - destrect.X + screen.Width / 2, screen.Y - destrect.Y + screen.Height / 2));
                            }
                        }
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                        spriteBatch.End();
                    }
                    // Slots 1 and 2 are emptied before leaving the interior view; in the
                    // foreground pass this is reached with nothing drawn but the eyeball marker.
                    device.Textures[1] = null;
                    device.Textures[2] = null;
                    return;
                }
                // A broken boss draws nothing beyond the eyeball marker; this return comes before
                // any texture slot is bound, so none needs clearing.
                if (broken)
                    return;
                // animation cycles from 0 to 1 every 300 frames (frame 450 gives 0.5);
                // wheelanimation grows by 1 for every 50 pixels of the boss's offset from camera.
                fx.Parameters["animation"].SetValue(frame / 300f % 1);
                fx.Parameters["wheelanimation"].SetValue((position.X - camera) / 50);
                fx.Parameters["teleportpercent"].SetValue(teleportpercent);
                fx.Parameters["animpercent"].SetValue(0);
                fx.Parameters["hixantpercent"].SetValue(hixantpercent);
                // Slot 2 feeds fx's extra texture: watergfx for version above 0, cloudspixel
                // otherwise; the savant drawing borrows the slot and restores this same choice.
                if (version > 0)
                    device.Textures[2] = watergfx;
                else
                    device.Textures[2] = cloudspixel;
                // efpass is fixed to true here, so every later efpass test takes the fx branch.
                bool efpass = true;
                Microsoft.Xna.Framework.Graphics.Color color = Microsoft.Xna.Framework.Graphics.Color.White;
                // A controlled boss outside a teleport is tinted translucent: GetControlledAlpha 0
                // gives alpha 0.5 and 1 gives full alpha; SuperLaser and Dying force plain white
                // over that.
                if (IsControlled() && teleportpercent == 0)
                    color = new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, GetControlledAlpha() * 0.5f + 0.5f);
                if (action == GigaDengrahx.Action.SuperLaser || action == GigaDengrahx.Action.Dying)
                    color = Microsoft.Xna.Framework.Graphics.Color.White;
                // Chain particles get texture[37] on the first call only; settexture keeps later
                // calls from repeating the loop.
                if (!settexture)
                {
                    for (int j = 0; j < chains.Length; j++)
                    {
                        chains[j].particle.texture = texture[37];
                    }
                    settexture = true;
                }
                // faceended holds once the face is broken, except while dying; through the XOR
                // tests below it decides which pass draws the head.
                bool faceended = faceBroken && action != GigaDengrahx.Action.Dying;
                device.Textures[1] = tex[1];
                Microsoft.Xna.Framework.Vector2 scale = Microsoft.Xna.Framework.Vector2.One;
                // bouncediff bobs the body by sin(frame), frame taken as radians, so by at most 1
                // pixel; it scales by 1 - barrier destruction, so 0.5 destruction halves it and a
                // destroyed barrier stops it.
                Microsoft.Xna.Framework.Vector2 bouncediff = new Microsoft.Xna.Framework.Vector2(0, (float)System.Math.Sin((double)frame * 1));
                bouncediff *= 1f - GetBarrierDestructionPercent();
                if (isInBackground)
                {
                    // The extra target marker, 530 pixels above the body, is drawn only while the
                    // player controls a FortressVirs with control set, the barrier is under 10
                    // percent destroyed and no teleport is in progress.
                    if (Main.player.enemycontrolling != null && Main.player.enemycontrolling is FortressVirs && GetBarrierDestructionPercent() < 0.1f && teleportpercent == 0 && Main.player.control)
                    {
                        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                        DrawTarget(spriteBatch, this, position + new Microsoft.Xna.Framework.Vector2(-15, -530) * scale, false, 5f, Microsoft.Xna.Framework.Vector2.Zero);
                        spriteBatch.End();
                    }
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                    if (efpass)
                    {
                        fx.Begin();
                        fx.CurrentTechnique.Passes[0].Begin();
                    }
                    // The rear piece is rotated a quarter turn about its (0, 155) origin and stays
                    // white regardless of the control tint.
                    spriteBatch.Draw(tex[0], position + new Microsoft.Xna.Framework.Vector2(100, -305) * scale + bouncediff, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(651, 242, 360, 186)), Microsoft.Xna.Framework.Graphics.Color.White, Microsoft.Xna.Framework.MathHelper.PiOver2, new Microsoft.Xna.Framework.Vector2(0f, 155f), scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    if (efpass)
                    {
                        fx.CurrentTechnique.Passes[0].End();
                        fx.End();
                    }
                    spriteBatch.End();
                    // Until the face ends, the background pass stops after the rear piece; once
                    // faceended holds it goes on to draw the barrier and the head, since the XOR
                    // tests then match the background.
                    if (!faceended)
                    {
                        device.Textures[1] = null;
                        device.Textures[2] = null;
                        return;
                    }
                }
                // TankEffect alpha falls twice as fast as teleportpercent rises: 0.25 gives 0.5
                // and anything from 0.5 up gives 0.
                TankEffect.Parameters["anim"].SetValue(frame / 300f % 1);
                TankEffect.Parameters["alpha"].SetValue(System.Math.Max(1f - teleportpercent * 2f, 0f));
                // barrierfade stays 0 until destruction passes 0.8 and then ramps to 1: 0.9 gives
                // 0.5 and 1 gives 1.
                float barrierfade = Microsoft.Xna.Framework.MathHelper.Clamp(GetBarrierDestructionPercent() * 5f - 4f, 0f, 1f);
                if (GetBarrierDestructionPercent() < 1f)
                {
                    // The seed changes every third frame (frame / 3 is integer division), so shake
                    // and color jitter hold for three frames; the random direction is drawn only
                    // when destruction is above 0, and the color share only above 0.01 before the
                    // fade.
                    System.Random barrierrandom = new System.Random(frame / 3 * 2413);
                    // barriersize is GetBarrierSize relative to 640, so a size of 640 gives 1.
                    float barriersize = 1f * (GetBarrierSize() / 640f);
                    // Alpha blending until the fade starts, additive once barrierfade is above 0.
                    if (barrierfade == 0)
                        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                    else
                        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                    // The first ring's value moves from 0 toward 0.2 over 40 frames and wraps,
                    // then rings step by 0.2 while below 1.5, so seven or eight are drawn; a start
                    // of 0 gives 0, 0.2 and so on up to 1.4.
                    for (float ring = frame / 200f % 0.2f; ring < 1.5f; ring += 0.2f)
                    {
                        Microsoft.Xna.Framework.Vector2 shake = Microsoft.Xna.Framework.Vector2.Zero;
                        // Shake points in a random direction scaled by 40 times destruction, so 20
                        // at 0.5.
                        if (GetBarrierDestructionPercent() > 0)
                            shake = AngleToVector((float)barrierrandom.NextDouble() * Microsoft.Xna.Framework.MathHelper.Pi * 2) * GetBarrierDestructionPercent() * 40;
                        float alpha = 0.35f;
                        float colorpercent = 0;
                        // Above 1 percent destruction and before the fade, alpha rises from 0.2
                        // toward 0.8 and the color share is random (the lerp weight barrierfade /
                        // 2 is 0 there); during the fade rings are fully colored and opaque and
                        // shake shrinks by (1 - barrierfade) cubed, 1/8 at a fade of 0.5.
                        if (GetBarrierDestructionPercent() > 0.01f)
                        {
                            if (barrierfade == 0)
                            {
                                alpha = 0.2f + GetBarrierDestructionPercent() * 0.6f;
                                colorpercent += (1 - colorpercent) * Microsoft.Xna.Framework.MathHelper.Lerp((float)barrierrandom.NextDouble(), 1, barrierfade / 2);
                            }
                            else
                            {
                                alpha = 1;
                                colorpercent = 1;
                                shake *= (float)System.Math.Pow(1 - barrierfade, 3);
                            }
                        }
                        // Alpha doubles when the player controls a FortressVirs or version is
                        // above 0, so 0.35 becomes 0.7.
                        if ((Main.player.enemycontrolling != null && Main.player.enemycontrolling is FortressVirs) || version > 0)
                            alpha *= 2;
                        Microsoft.Xna.Framework.Graphics.Color barriercolor = GetBarrierColor(colorpercent);
                        // shieldflashpercent pushes the color toward white and multiplies alpha by
                        // one plus itself: a flash of 0.5 turns 0.35 into 0.525.
                        barriercolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(barriercolor, Microsoft.Xna.Framework.Graphics.Color.White, shieldflashpercent);
                        alpha *= 1 + shieldflashpercent;
                        // Each ring sits 150 pixels above position at ring 0, at position at 1 and
                        // 60 below at 1.4; the vector passed is barriersize * 5 * sin(ring * pi /
                        // 2) on both axes. Past 1 the alpha falls as 1 - 2(ring - 1), 0.2 at 1.4,
                        // and teleport, fade and hixantpercent each scale it down further.
                        DrawBasic(spriteBatch, texture[0], position + new Microsoft.Xna.Framework.Vector2(0, -150) * (1 - ring) + shake, new Microsoft.Xna.Framework.Rectangle(1792, 618, 256, 256), (float)frame, new Microsoft.Xna.Framework.Vector2(barriersize * 5f * (float)System.Math.Sin(ring * Microsoft.Xna.Framework.MathHelper.PiOver2)), new Microsoft.Xna.Framework.Graphics.Color(barriercolor, alpha * (1 - System.Math.Max(ring - 1, 0) * 2) * (1 - teleportpercent) * (1 - barrierfade) * (1 - hixantpercent)));
                    }
                    spriteBatch.End();
                }
                // imgcenter is AngleToVector of an angle that jumps by 1.8 every two frames, as
                // the frame sum is halved by integer division, scaled by 10 * crushershake; the
                // joint segments, core and mouth halves below take a quarter, three quarters, half
                // and all of it.
                Microsoft.Xna.Framework.Vector2 imgcenter = AngleToVector((float)((ulong)((long)totalframes + freezeframes) / 2) * 1.8f) * 10f * crushershake;
                // !(isInBackground ^ faceended) is true when both match: the foreground draws this
                // head while the face holds, the background draws it once faceended is set.
                if (!(isInBackground ^ faceended))
                {
                    // A controlled boss shows the savant sprite in place of the eye, read from a
                    // sheet spread over several textures.
                    if (IsControlled())
                    {
                        // The frame index defaults to a 20-frame loop from 16 to 35, advancing
                        // every 4 frames; the tests below override it in order, so the last one
                        // that holds wins.
                        int imgnum = 16 + frame / 4 % 20;
                        // Chomp plays 36 to 57 over its first 70 timer ticks; a flamethrower fired
                        // within 32 frames shows 135 to 138.
                        if (action == GigaDengrahx.Action.Chomp && actiontimer < 70)
                            imgnum = (int)(36 + 22 * actiontimer / 70f);
                        if (timesincelastflamethrower < 32)
                            imgnum = (int)(135 + 4 * System.Math.Max(timesincelastflamethrower, 0) / 32f);
                        // Frames 120 to 205 play a fixed sequence; the division truncates toward
                        // zero, so frame 120 gives 36 - 6 = 30 and frame 205 gives 57.
                        if (frame >= 120 && frame < 206)
                            imgnum = 36 + (frame - 140) / 3;
                        // Exploding or broken pins the index to 135.
                        if (explodetimer > 0 || broken)
                            imgnum = 135;
                        // The sheet has 10 frames of 100 by 128 per row: index 135 maps to x 500,
                        // y 1664.
                        Microsoft.Xna.Framework.Rectangle staccrect = new Microsoft.Xna.Framework.Rectangle(imgnum % 10 * 100, imgnum / 10 * 128, 100, 128);
                        int texnum = 0;
                        // Each texture holds 8 rows (1024 pixels), so y folds into a texture
                        // number: y 1664 becomes texture 1 at y 640.
                        while (staccrect.Y >= 1024)
                        {
                            texnum += 1;
                            staccrect.Y -= 1024;
                        }
                        // Slot 1 gets the sheet texture holding this frame and slot 2 the shirt
                        // texture, for the savant shader.
                        device.Textures[1] = savantgraphics2[texnum];
                        device.Textures[2] = savantshirt;
                        Microsoft.Xna.Framework.Graphics.Effect savanteffect = savantEffect;
                        // With the SavantOutfit cheat the custom effect is used, and val picks a
                        // shirt from Input.savantshirtgraphics, wrapping the player's clothes type
                        // by the array length.
                        if (Cheats.Active(Cheat.SavantOutfit))
                            savanteffect = savantEffectCustom;
                        Microsoft.Xna.Framework.Vector2 staccpos = position + new Microsoft.Xna.Framework.Vector2(-20, -403) * scale + bouncediff;
                        // For the first 120 frames the sprite rises into place: at frame 0 the
                        // sine term is -1, putting it 200 pixels lower, at frame 60 about 59
                        // lower, and at frame 120 the offset is 0.
                        if (frame < 120)
                            staccpos.Y -= ((float)System.Math.Sin((1.5707964f * (float)frame / 120f)) - 1) * 200;
                        savanteffect.Parameters["alltexturepercent"].SetValue(0);
                        savanteffect.Parameters["offset"].SetValue((staccpos - new Microsoft.Xna.Framework.Vector2((float)(staccrect.X * -1) + camera * 256 / screenwidth, staccrect.Y)) / savantgraphics[0].Width + new Microsoft.Xna.Framework.Vector2(10.205f, 10));
                        int val = 0;
                        if (Cheats.Active(Cheat.SavantOutfit))
                            val = Input.savantshirtgraphics[Main.player.input.savantclothestype % Input.savantshirtgraphics.Length];
                        // texnum passes val as a column and row on an 8-wide grid: 10 becomes (2,
                        // 1); without the cheat val is 0.
                        savanteffect.Parameters["texnum"].SetValue(new Microsoft.Xna.Framework.Vector2(val % 8, val / 8));
                        savanteffect.Parameters["alltexturepercent"].SetValue(0);
                        // hixantpercent here is three times teleportpercent, matching the squash
                        // passed to DrawSavantSingle, where teleportpercent 0.2 gives (0.4, 1.6).
                        savanteffect.Parameters["hixantpercent"].SetValue(teleportpercent * 3);
                        savanteffect.Parameters["directionmult"].SetValue(-1);
                        savanteffect.Parameters["fire"].SetValue(0);
                        savanteffect.Parameters["nuclear"].SetValue(0);
                        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                        savanteffect.Begin();
                        savanteffect.CurrentTechnique.Passes[0].Begin();
                        DrawSavantSingle(spriteBatch, staccpos, texnum, staccrect, 1, 1, 1, Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, new Microsoft.Xna.Framework.Vector2(1f - teleportpercent * 3f, 1f + teleportpercent * 3f));
                        savanteffect.CurrentTechnique.Passes[0].End();
                        savanteffect.End();
                        spriteBatch.End();
                        // Restore the fx samplers bound earlier so the joint and body draws use
                        // them again.
                        device.Textures[1] = tex[1];
                        if (version > 0)
                            device.Textures[2] = watergfx;
                        else
                            device.Textures[2] = cloudspixel;
                    }
                    else
                    {
                        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                        if (efpass)
                        {
                            fx.Begin();
                            fx.CurrentTechnique.Passes[0].Begin();
                        }
                        else
                        {
                            enemyEffect.Begin();
                            enemyEffect.CurrentTechnique.Passes[0].Begin();
                        }
                        // When a separate eyeball exists it is drawn at its own position, turned
                        // by AngleTo toward eyeball.look plus drawangle.
                        if (eyeball != null)
                        {
                            // absteleport is 1 - |eyeballteleport|, so it is 0 with no teleport
                            // under way; opacity is the smaller of |eyeballteleport| and what
                            // damagecolor leaves, so damagecolor 51 caps it at 0.8.
                            float absteleport = 1f - System.Math.Abs(eyeballteleport);
                            float _opacity = System.Math.Min(1f - absteleport, 1f - (float)damagecolor / 255f);
                            // While teleporting, three copies (j from 2 down to 0) fan out by j *
                            // (1 - eyeballteleport) * 45 degrees; otherwise only j = 0 is drawn.
                            for (int j = absteleport != 0 ? 2 : 0; j >= 0; j--)
                            {
                                spriteBatch.Draw(tex[0], eyeball.position, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(516, 0, 238, 238)), new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, _opacity), AngleTo(Microsoft.Xna.Framework.Vector2.Zero, eyeball.look) + 1f + Microsoft.Xna.Framework.MathHelper.ToRadians(eyeball.drawangle + j * (1 - eyeballteleport) * 45f), Microsoft.Xna.Framework.Vector2.One * 238 / 2, scale * new Microsoft.Xna.Framework.Vector2(1f - absteleport, 1f + absteleport), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                                // During a teleport each copy gets a partner with the opposite
                                // squash, (1 + a, 1 - a) against (1 - a, 1 + a), so the pair forms
                                // a cross.
                                if (absteleport != 0)
                                    spriteBatch.Draw(tex[0], eyeball.position, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(516, 0, 238, 238)), new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, _opacity), AngleTo(Microsoft.Xna.Framework.Vector2.Zero, eyeball.look) + 1f + Microsoft.Xna.Framework.MathHelper.ToRadians(eyeball.drawangle + j * (1 - eyeballteleport) * 45f), Microsoft.Xna.Framework.Vector2.One * 238 / 2, scale * new Microsoft.Xna.Framework.Vector2(1f + absteleport, 1f - absteleport), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                            }
                        }
                        else
                        {
                            // The normal eye needs eyeballteleport exactly 1 and either no fade,
                            // an intact face or the dying state; it takes the control tint when
                            // controlled or dying, GetDefaultColor otherwise.
                            if ((barrierfade == 0 || !faceBroken || action == GigaDengrahx.Action.Dying) && eyeballteleport == 1)
                            {
                                spriteBatch.Draw(tex[0], position + new Microsoft.Xna.Framework.Vector2(-20, -333) * scale + bouncediff, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(516, 0, 238, 238)), (IsControlled() || action == GigaDengrahx.Action.Dying) ? color : GetDefaultColor(), eyeballangle + 1f, Microsoft.Xna.Framework.Vector2.One * 238 / 2, scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                            }
                            else
                            {
                                // Otherwise the eye collapses: opacity rises with barrierfade,
                                // doubled and capped at 1, unless a teleport is under way, where 1
                                // - |eyeballteleport| is used; opacity 0.4 draws it at alpha 0.6,
                                // squashed to (0.6, 1.4).
                                float opacity = System.Math.Min(barrierfade * 2f, 1f);
                                if (System.Math.Abs(eyeballteleport) != 1)
                                    opacity = 1 - System.Math.Abs(eyeballteleport);
                                spriteBatch.Draw(tex[0], position + new Microsoft.Xna.Framework.Vector2(-20, -333) * scale + bouncediff, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(516, 0, 238, 238)), new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, 1f - opacity), 0f, Microsoft.Xna.Framework.Vector2.One * 238 / 2, scale * new Microsoft.Xna.Framework.Vector2(1f - opacity, 1f + opacity), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                            }
                        }
                        if (efpass)
                        {
                            fx.CurrentTechnique.Passes[0].End();
                            fx.End();
                        }
                        else
                        {
                            enemyEffect.CurrentTechnique.Passes[0].End();
                            enemyEffect.End();
                        }
                        spriteBatch.End();
                    }
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                    if (efpass)
                    {
                        fx.Begin();
                        fx.CurrentTechnique.Passes[0].Begin();
                    }
                    else if (IsControlled())
                    {
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                    }
                    // Two joint segments run from jointpos2 to jointpos1 and from jointpos1 to
                    // headpos, each skipped when its two ends coincide; they take a quarter and
                    // three quarters of the shake, and the core between them half.
                    if (jointpos1 != jointpos2)
                        spriteBatch.Draw(tex[0], position + jointpos2 * scale + bouncediff + imgcenter * 1 / 4, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(702, 435, 312, 310)), color, AngleTo(jointpos2, jointpos1), new Microsoft.Xna.Framework.Vector2(0f, 155f), scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    if (jointpos1 != headpos)
                        spriteBatch.Draw(tex[0], position + jointpos1 * scale + bouncediff + imgcenter * 3 / 4, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(702, 435, 312, 310)), color, AngleTo(jointpos1, headpos), new Microsoft.Xna.Framework.Vector2(0f, 155f), scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    spriteBatch.Draw(tex[1], position + jointpos1 * scale + bouncediff + imgcenter * 2 / 4, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, 256, 256)), color, 0, new Microsoft.Xna.Framework.Vector2(128f, 128f), scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    // The second core layer turns by frame / 50 while the face holds; once
                    // faceBroken is set it uses AngleTo(jointpos2, headpos) + 1 instead.
                    spriteBatch.Draw(tex[1], position + jointpos1 * scale + bouncediff + imgcenter * 2 / 4, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(256, 0, 256, 256)), color, faceBroken ? AngleTo(jointpos2, headpos) + 1f : (float)frame / 50f, new Microsoft.Xna.Framework.Vector2(128f, 128f), scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    if (efpass)
                    {
                        fx.CurrentTechnique.Passes[0].End();
                        fx.End();
                    }
                    else if (IsControlled())
                    {
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                    }
                    spriteBatch.End();
                }
                // animpercent is 1 for the body pieces and goes back to 0 after them; the mouth
                // batches set it to 0 again before drawing.
                fx.Parameters["animpercent"].SetValue(1);
                if (!isInBackground)
                {
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                    fx.Begin();
                    fx.CurrentTechnique.Passes[0].Begin();
                    // Three body pieces share one anchor 130 pixels above position and differ only
                    // by source region and origin.
                    spriteBatch.Draw(tex[0], position + new Microsoft.Xna.Framework.Vector2(0, -130) * scale + bouncediff, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 760, 1024, 264)), color, 0, new Microsoft.Xna.Framework.Vector2(412, -218), scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    spriteBatch.Draw(tex[0], position + new Microsoft.Xna.Framework.Vector2(0, -130) * scale + bouncediff, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 150, 520, 102)), color, 0, new Microsoft.Xna.Framework.Vector2(412, 392), scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    spriteBatch.Draw(tex[0], position + new Microsoft.Xna.Framework.Vector2(0, -130) * scale + bouncediff, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 250, 630, 512)), color, 0, new Microsoft.Xna.Framework.Vector2(412, 292), scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    fx.CurrentTechnique.Passes[0].End();
                    fx.End();     
                    spriteBatch.End();
                    fx.Parameters["animpercent"].SetValue(0);
                    // Sparks appear while sparksize is above 0.001, drawn additively through
                    // TankEffect.
                    if (sparksize > 0.001f)
                    {
                        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                        TankEffect.Begin();
                        TankEffect.CurrentTechnique.Passes[0].Begin();
                        // Each spark's phase is frame / 120 plus i / 2, wrapped to 0..1; with 8
                        // sparks, i = 0, 2, 4, 6 share one phase and the odd ones the other, so
                        // each phase is drawn four times against once with 2.
                        int total = 2;
                        if (!sparkactive)
                            total = 8;
                        for (int i = 0; i < total; i++)
                        {
                            float percent = (frame / 120f + i / 2f) % 1;
                            // Alpha peaks at 0.7 * sparksize mid-cycle (sine of pi * phase) and is
                            // 0 at the ends; scale grows by 0.2 over the cycle plus 4 * (1 -
                            // sparksize), so sparksize 0.5 starts at 3.
                            Microsoft.Xna.Framework.Graphics.Color drawcolor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, (float)System.Math.Sin(percent * Microsoft.Xna.Framework.MathHelper.Pi) * 0.7f * sparksize);
                            spriteBatch.Draw(tex[0], position + new Microsoft.Xna.Framework.Vector2(-20, -393) * scale + bouncediff, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(760, 0, 260, 210)), drawcolor, 0f, new Microsoft.Xna.Framework.Vector2(130, 105), scale * (1 + percent * 0.2f + (1 - sparksize) * 4f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                        }
                        TankEffect.CurrentTechnique.Passes[0].End();
                        TankEffect.End();
                        spriteBatch.End();
                    }
                }
                if (!(isInBackground ^ faceended))
                {
                    // The head point moves out along mouthangle by 90 * lerp(mouthopen, 1,
                    // mouthopen / 2), then back by 30 * sin(pi * mouthopen): mouthopen 0.5 gives
                    // 0.625 * 90 = 56.25 out and 30 back.
                    Microsoft.Xna.Framework.Vector2 head = headpos + AngleToVector(mouthangle) * 90 * Microsoft.Xna.Framework.MathHelper.Lerp(mouthopen, 1, mouthopen / 2);
                    head -= (float)System.Math.Sin(mouthopen * Microsoft.Xna.Framework.MathHelper.Pi) * AngleToVector(mouthangle) * 30;
                    Microsoft.Xna.Framework.Vector2 center = new Microsoft.Xna.Framework.Vector2(100, 226);
                    // offset spreads the two mouth halves apart along mouthangle plus a quarter
                    // turn, by 120 times the same factor, 75 at mouthopen 0.5.
                    Microsoft.Xna.Framework.Vector2 offset = AngleToVector(mouthangle + 1.5707964f) * Microsoft.Xna.Framework.MathHelper.Lerp(mouthopen, 1, mouthopen / 2) * 120;
                    Microsoft.Xna.Framework.Graphics.Color magicclr = Microsoft.Xna.Framework.Graphics.Color.White;
                    float magicpercent = 0;
                    // magicpercent tracks the flamethrower: while timesincelastflamethrower is
                    // negative it rises toward 1 (-45 gives 0.5), at 0 both formulas give 1, and
                    // afterwards it falls over 120 frames (60 gives 0.5).
                    if (timesincelastflamethrower < 0 || (timesincelastflamethrower == 0 && ridable))
                        magicpercent = 1 - (float)-timesincelastflamethrower / 90f;
                    else
                        magicpercent = (float)System.Math.Max(1 - (float)timesincelastflamethrower / 120f, 0);
                    // While magic is active the mouth halves jitter by up to 2 times magicpercent
                    // and turn red to orange, with green random up to 0.5 and changing every third
                    // frame through the seeded generator; alpha drops to 0.2 at full magic.
                    if (magicpercent > 0)
                    {
                        offset += AngleToVector((float)frame * 1.3f) * 2 * magicpercent;
                        System.Random magicrandom = new System.Random(frame / 3 * 328);
                        magicclr = new Microsoft.Xna.Framework.Graphics.Color(1f, (float)magicrandom.NextDouble() / 2, 0f, 1f - magicpercent * 0.8f);
                    }
                    // enemyspawnglow fades the mouth color toward transparent white, by up to 80
                    // percent.
                    magicclr = Microsoft.Xna.Framework.Graphics.Color.Lerp(magicclr, Microsoft.Xna.Framework.Graphics.Color.TransparentWhite, enemyspawnglow * 0.8f);
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                    if (efpass)
                    {
                        fx.Parameters["animpercent"].SetValue(0);
                        fx.Begin();
                        fx.CurrentTechnique.Passes[0].Begin();
                    }
                    else
                    {
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                    }
                    // Back mouth layers: the one at head + offset turns by mouthangle - mouthopen,
                    // the one at head - offset by mouthangle + mouthopen, both about the (100,
                    // 226) center.
                    spriteBatch.Draw(tex[2], position + (head + offset) * scale + bouncediff + imgcenter, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(512, 0, 512, 512)), magicclr, mouthangle - mouthopen, center, scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    spriteBatch.Draw(tex[2], position + (head - offset) * scale + bouncediff + imgcenter, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(512, 512, 512, 512)), magicclr, mouthangle + mouthopen, center, scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    if (efpass)
                    {
                        fx.CurrentTechnique.Passes[0].End();
                        fx.End();
                    }
                    else
                    {
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                    }
                    spriteBatch.End();
                    // Chains are visited from last to first, so chain 0 is drawn over the others.
                    for (int j = chains.Length - 1; j >= 0; j--)
                    {
                        // A chain is drawn only once its mouthattackpercent exceeds 1/19.
                        if (mouthattackpercent[j] > 1 / 19f)
                        {
                            spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                            if (efpass)
                            {
                                fx.Begin();
                                fx.CurrentTechnique.Passes[0].Begin();
                            }
                            else
                            {
                                enemyEffect.Begin();
                                enemyEffect.CurrentTechnique.Passes[0].Begin();
                            }
                            // Links alternate layers: even links go under the chain particle, odd
                            // links and joint dots over it; each link sits at the midpoint of its
                            // two positions, turned by 90 degrees times direction.
                            for (int i = 0; i < chains[j].positions.Length - 1; i += 2)
                                DrawBasic(spriteBatch, texture[37], (chains[j].positions[i] + chains[j].positions[i + 1]) / 2, new Microsoft.Xna.Framework.Rectangle(582, 728, 28, 49), AngleTo(chains[j].positions[i], chains[j].positions[i + 1]) - Microsoft.Xna.Framework.MathHelper.ToRadians(90) * direction, new Microsoft.Xna.Framework.Vector2(0.8f, 1f), Microsoft.Xna.Framework.Graphics.Color.White);
                            if (efpass)
                            {
                                fx.CurrentTechnique.Passes[0].End();
                                fx.End();
                                // Under fx the particle fades with teleportpercent; it is drawn
                                // after End, with no batch open.
                                chains[j].particle.color = new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, 1f - teleportpercent);
                            }
                            else
                            {
                                enemyEffect.CurrentTechnique.Passes[0].End();
                                enemyEffect.End();
                                chains[j].particle.color = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 255);
                            }
                            spriteBatch.End();
                            // Version above 0 sets the chain particle's blend mode to additive;
                            // the setting stays on the particle.
                            if (version > 0)
                                chains[j].particle.blendmode = Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive;
                            chains[j].particle.Draw(effect3d, cameramatrix, spriteBatch, Microsoft.Xna.Framework.Vector2.Zero);
                            spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                            if (efpass)
                            {
                                fx.Begin();
                                fx.CurrentTechnique.Passes[0].Begin();
                            }
                            else
                            {
                                enemyEffectH.Begin();
                                enemyEffectH.CurrentTechnique.Passes[0].Begin();
                            }
                            for (int i = 1; i < chains[j].positions.Length - 1; i += 2)
                                DrawBasic(spriteBatch, texture[37], (chains[j].positions[i] + chains[j].positions[i + 1]) / 2, new Microsoft.Xna.Framework.Rectangle(582, 728, 28, 49), AngleTo(chains[j].positions[i], chains[j].positions[i + 1]) - Microsoft.Xna.Framework.MathHelper.ToRadians(90) * direction, new Microsoft.Xna.Framework.Vector2(0.8f, 1f), Microsoft.Xna.Framework.Graphics.Color.White);
                            // A joint dot marks every position except the last, which holds the
                            // mouth.
                            for (int i = 0; i < chains[j].positions.Length - 1; i++)
                                DrawBasic(spriteBatch, texture[37], chains[j].positions[i], new Microsoft.Xna.Framework.Rectangle(582, 778, 35, 35), 0, Microsoft.Xna.Framework.Vector2.One * 0.7f, Microsoft.Xna.Framework.Graphics.Color.White);
                            // The fx pass ends here and the batch restarts under enemyEffectH, so
                            // the mouth is drawn with enemyEffectH in both branches.
                            if (efpass)
                            {
                                fx.CurrentTechnique.Passes[0].End();
                                fx.End();
                                spriteBatch.End();
                                spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                                enemyEffectH.Begin();
                                enemyEffectH.CurrentTechnique.Passes[0].Begin();
                            }
                            // The mouth sits on the last position and faces along the last
                            // segment, which is why a chain needs at least two positions.
                            Microsoft.Xna.Framework.Vector2 mouthpos = chains[j].positions[chains[j].positions.Length - 1];
                            float mouthrotate = AngleTo(chains[j].positions[chains[j].positions.Length - 2], chains[j].positions[chains[j].positions.Length - 1]);
                            Microsoft.Xna.Framework.Graphics.Color hcolor;
                            if (version > 0)
                                hcolor = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 255);
                            else
                                hcolor = new Microsoft.Xna.Framework.Graphics.Color(0, 255, 255, 255);
                            // The mouth frame comes from a 128-pixel strip at y 896 chosen by
                            // headframe[j] and cut short by teleport (0.5 keeps 64 rows);
                            // spawnframe 0 passes (0, 8) and 20 passes (1, 1).
                            DrawBasic(spriteBatch, texture[37], mouthpos, new Microsoft.Xna.Framework.Rectangle(headframe[j] * 128, 896, 128, (int)(128 * (1 - teleportpercent))), mouthrotate, new Microsoft.Xna.Framework.Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), hcolor, Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally);
                            enemyEffectH.CurrentTechnique.Passes[0].End();
                            enemyEffectH.End();
                            spriteBatch.End();
                        }
                    }
                    // The last FortressVirs in enemies is the one used; canseevirs holds only when
                    // its donotdraw flag is set.
                    bool canseevirs = false;
                    FortressVirs virs = null;
                    foreach (Enemy e in enemies)
                    {
                        if (e is FortressVirs)
                        {
                            virs = e as FortressVirs;
                        }
                    }
                    if (virs != null && virs.donotdraw)
                    {
                        canseevirs = true;
                    }
                    // When that virs qualifies, Wind-type positive lightning is held back here and
                    // drawn after the negative lightning, just before the virs itself.
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                    for (int i = 0; i < positiveparticles.Count(); i++)
                    {
                        spriteBatch.Draw(particlegraphics, positiveparticles[i].position, new Microsoft.Xna.Framework.Rectangle?(positiveparticles[i].rect), positiveparticles[i].color, positiveparticles[i].angle, new Microsoft.Xna.Framework.Vector2((float)(positiveparticles[i].rect.Width / 2), (float)(positiveparticles[i].rect.Height / 2)), positiveparticles[i].scale, positiveparticles[i].flip, 0f);
                    }
                    for (int i = 0; i < positivelightning.Count(); i++)
                    {
                        if (!canseevirs || positivelightning[i].type != ParticleSpType.Wind)
                            positivelightning[i].Draw(spriteBatch, particlegraphics, Microsoft.Xna.Framework.Vector2.Zero);
                    }
                    spriteBatch.End();
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                    device.RenderState.BlendFunction = Microsoft.Xna.Framework.Graphics.BlendFunction.ReverseSubtract;
                    for (int i = 0; i < negativelightning.Count(); i++)
                    {
                        negativelightning[i].Draw(spriteBatch, particlegraphics, Microsoft.Xna.Framework.Vector2.Zero);
                    }
                    spriteBatch.End();
                    device.RenderState.BlendFunction = Microsoft.Xna.Framework.Graphics.BlendFunction.Add;
                    // donotdraw is cleared only around this call and set back to true after it, so
                    // the virs is drawn here, between the back and front mouth layers.
                    if (canseevirs)
                    {
                        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                        for (int i = 0; i < positivelightning.Count(); i++)
                        {
                            if (positivelightning[i].type == ParticleSpType.Wind)
                                positivelightning[i].Draw(spriteBatch, particlegraphics, Microsoft.Xna.Framework.Vector2.Zero);
                        }
                        spriteBatch.End();
                        virs.donotdraw = false;
                        virs.DrawSpecial(spriteBatch, texture, shottexture, cameramatrix, true);
                        virs.donotdraw = true;
                    }
                    // Front mouth layers use texpercent 0.3; uncontrolled they take the magic
                    // color halfway to white, controlled the control tint.
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                    if (efpass)
                    {
                        fx.Parameters["animpercent"].SetValue(0);
                        fx.Parameters["texpercent"].SetValue(0.3f);
                        fx.Begin();
                        fx.CurrentTechnique.Passes[0].Begin();
                    }
                    else
                    {
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                    }
                    magicclr = Microsoft.Xna.Framework.Graphics.Color.Lerp(magicclr, Microsoft.Xna.Framework.Graphics.Color.White, 0.5f);
                    spriteBatch.Draw(tex[2], position + (head - offset) * scale + bouncediff + imgcenter, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 512, 512, 512)), IsControlled() ? color : magicclr, mouthangle + mouthopen, center, scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    spriteBatch.Draw(tex[2], position + (head + offset) * scale + bouncediff + imgcenter, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, 512, 512)), IsControlled() ? color : magicclr, mouthangle - mouthopen, center, scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    // In the background pass this ends the drawing; the foreground keeps this
                    // batch and fx pass open for the bone pieces below.
                    if (isInBackground)
                    {
                        if (efpass)
                        {
                            fx.CurrentTechnique.Passes[0].End();
                            fx.End();
                        }
                        else
                        {
                            enemyEffect.CurrentTechnique.Passes[0].End();
                            enemyEffect.End();
                        }
                        spriteBatch.End();
                        device.Textures[1] = null;
                        device.Textures[2] = null;
                        return;
                    }
                }
                else
                {
                    // When the face has ended, the foreground skips the head and opens the bone
                    // batch here with texpercent 1 instead.
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
                    if (efpass)
                    {
                        fx.Parameters["texpercent"].SetValue(1);
                        fx.Begin();
                        fx.CurrentTechnique.Passes[0].Begin();
                    }
                    else
                    {
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                    }
                }
                // Three bone pieces cycle through six frames as the boss moves relative to camera.
                for (int i = 0; i < 3; i++)
                {
                    // partofcorpus steps once every 10 pixels of offset, each piece 1.5 steps
                    // ahead of the last: an offset of 125 gives 12.5, 14 and 15.5, truncated and
                    // wrapped by % 6 to 0, 2 and 3.
                    int partofcorpus = (int)((position.X - camera) / 10 + i * 1.5f) % 6;
                    int varindex;
                    int numy;
                    // Frames 0 to 3 fill a 2 by 2 block (column partofcorpus % 2, row partofcorpus
                    // / 2); 4 and 5 use column 1, rows 2 and 3.
                    if (partofcorpus < 4)
                    {
                        varindex = partofcorpus % 2;
                        numy = partofcorpus / 2;
                    }
                    else
                    {
                        varindex = 1;
                        numy = partofcorpus - 2;
                    }

                    Microsoft.Xna.Framework.Vector2 bonepos;
                    float bonewidth;
                    // Pieces step from -320 to 0 in x, and their width factor goes from 0.9 for
                    // the first to 1 for the last.
                    if (i == 0)
                    {
                        bonepos = new Microsoft.Xna.Framework.Vector2(-320, 256);
                        bonewidth = 0.9f;
                    }
                    else if (i == 1)
                    {
                        bonepos = new Microsoft.Xna.Framework.Vector2(-180, 253);
                        bonewidth = 0.95f;
                    }
                    else
                    {
                        bonepos = new Microsoft.Xna.Framework.Vector2(0, 250);
                        bonewidth = 1f;
                    }
                    // Column 0 reads x 572 and column 1 x 798, each 226 wide, with rows 198 high;
                    // pieces are mirrored and centred on (113, 99).
                    spriteBatch.Draw(tex[1], position + bonepos * scale + bouncediff, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(1024 - (2 - varindex) * 226, numy * 198, 226, 198)), color, 0, new Microsoft.Xna.Framework.Vector2(113, 99), scale * bonewidth, Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, 0f);
                }
                if (efpass)
                {
                    fx.CurrentTechnique.Passes[0].End();
                    fx.End();
                }
                else
                {
                    enemyEffect.CurrentTechnique.Passes[0].End();
                    enemyEffect.End();
                }
                spriteBatch.End();
                // Empty slots 1 and 2 so later draws do not inherit this boss's samplers.
                device.Textures[1] = null;
                device.Textures[2] = null;
            }
        }
    }
}
