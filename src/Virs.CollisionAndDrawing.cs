/*
 * Handles the Virs enemy's collision and its layered sprite drawing. GetPositionList first moves
 * the two foot rectangles to follow the walk cycle, then samples points over them and the main
 * rectangle for terrain checks. The Hit* overrides react when those checks touch terrain, and
 * Damage screens hits before the base class handles them. Draw shows an optional cabin, then the
 * body through DrawVirs, which builds it from leg, head, spike, eye, tail and mouth pieces.
 * SpawnPos and SpawnVector stagger a spawn-in drop and stretch across four part groups, and
 * DrawInEditor freezes the animation frame for a still preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Virs : Enemy
        {
            /// <summary>
            /// Places each foot rectangle from its leg offset. A leg trailing against walkdirection
            /// is stretched 1.5 times in X, and leg Y is doubled and shifted down by 40. For
            /// example, a leg X of -10 while walking with direction 1 becomes -15, and a leg Y of
            /// -10 gives Y = -20 + 40 = 20. Only X and Y are set; the rectangles keep their sizes.
            /// </summary>
            void CalculateLegHitboxes()
            {
                Vector2 leg_left = GetLegPos(0);
                if (Math.Sign(leg_left.X) != walkdirection) leg_left.X *= 1.5f;
                terraincollisionleftfoot.X = (int)leg_left.X - terraincollisionleftfoot.Width / 2;
                terraincollisionleftfoot.Y = (int)(leg_left.Y * 2) + 40;

                Vector2 leg_right = GetLegPos(1);
                if (Math.Sign(leg_right.X) != walkdirection) leg_right.X *= 1.5f;
                terraincollisionrightfoot.X = (int)leg_right.X - terraincollisionleftfoot.Width / 2;
                terraincollisionrightfoot.Y = (int)(leg_right.Y * 2) + 40;
            }
            public override List<Vector2> GetPositionList()
            {
                // Foot rectangles must be refreshed before sampling, or the points would follow
                // the previous walk pose.
                CalculateLegHitboxes();
                List<Vector2> returnobj = new List<Vector2>();
                // Samples each rectangle at 0, 20, ... 100 percent on both axes, so edges and
                // corners are included. That is 6 x 6 points per rectangle and 108 in all. For
                // example, a rectangle with Left 10 and Width 50 gives X = 10 + 50 * 0.4 = 30 at x
                // = 40.
                for (int x = 0; x <= 100; x += 20)
                    for (int y = 0; y <= 100; y += 20)
                    {
                        returnobj.Add(new Vector2(terraincollisionmain.Left + terraincollisionmain.Width * (x / 100f), terraincollisionmain.Top + terraincollisionmain.Height * (y / 100f)));
                        returnobj.Add(new Vector2(terraincollisionleftfoot.Left + terraincollisionleftfoot.Width * (x / 100f), terraincollisionleftfoot.Top + terraincollisionleftfoot.Height * (y / 100f)));
                        returnobj.Add(new Vector2(terraincollisionrightfoot.Left + terraincollisionrightfoot.Width * (x / 100f), terraincollisionrightfoot.Top + terraincollisionrightfoot.Height * (y / 100f)));
                    }
                return returnobj;
            }
            float HPLerp(float value1, float value2)
            {
                // The blend factor is the fraction of health lost times 1.3, clamped to 0..1, so
                // value2 is reached once hitpoints fall to about 23 percent of hitpointmax. At 50
                // of 100 hitpoints the factor is 0.5 * 1.3 = 0.65.
                return MathHelper.Lerp(value1, value2, MathHelper.Clamp((1 - (hitpoints / (float)hitpointmax)) * 1.3f, 0, 1));
            }
            public override void HitBottom()
            {
                // Vertical speed is set to 5 on landing rather than cleared, and onground is set
                // before base.HitBottom runs.
                speed.Y = 5;
                onground = true;
                base.HitBottom();
            }
            public override void HitTop()
            {
                // Reacts only when the ceiling is hit while moving upward; a downward speed leaves
                // speed untouched.
                if (speed.Y < 0)
                {
                    // Only an upward speed faster than 5 shakes the screen.
                    if (speed.Y < -5f) ShakeScreen(20, 20);
                    speed.Y = 0;
                    // An uncontrolled, non-ridable Virs that is not already at animation 5 or
                    // beyond starts its shot animation. Both shot timers restart and a fresh shot
                    // id is drawn.
                    if (!IsControlled())
                        if (animation < 5)
                            if (!ridable)
                            {
                                supershottimer = 0;
                                shotanimationtimer = 0;
                                animation = 5f;
                                shotid = NewShotID();
                            }
                }
                base.HitTop();
            }
            public override void HitSide(int side)
            {
                // Counts every side-collision call, so the value keeps growing while the Virs
                // stays pressed against a wall.
                aihittingwalltime++;
                base.HitSide(side);
            }
            void StabilizeWalk(float shaketarget)
            {
                // For any shake target other than plus or minus 4, an aggressive Virs advances its
                // walk cycle one step in its walk direction and creeps at 0.5 speed.
                if (shaketarget != 4 && shaketarget != -4)
                    if (aggressive)
                    {
                        walktimer += walkdirection;
                        speed.X = 0.5f * walkdirection;
                    }
            }
            Vector2 GetLegPos(int num)
            {
                Vector2 returnobj = Vector2.Zero;
                // Leg 0 and leg 1 swing in opposite X directions with an amplitude of 20. Each
                // lifts by up to 10 in Y during opposite halves of the phase-shifted sine: leg 0
                // keeps the positive half and leg 1 the negative half.
                if (num == 0)
                {
                    returnobj.X = TriangleWaveCos(walktimer / 10f) * 20;
                    returnobj.Y = MathHelper.Clamp(TriangleWaveSin(walktimer / 10f + MathHelper.Pi), 0, 1) * -10;
                    returnobj = TruncVector(returnobj);
                }
                else
                {
                    returnobj.X = TriangleWaveCos(walktimer / 10f) * -20;
                    returnobj.Y = MathHelper.Clamp(TriangleWaveSin(walktimer / 10f + MathHelper.Pi), -1, 0) * 10;
                    returnobj = TruncVector(returnobj);
                }
                return returnobj;
            }
            public override void Delete()
            {
                base.Delete();
            }
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // Hits tagged virs or dengrahx are halved with integer division, so 7 becomes 3,
                // but only for a Virs that is neither controlled nor following something.
                if (CheckCollisionInfo("virs") > 0
                    || CheckCollisionInfo("dengrahx") > 0)
                {
                    if (!IsControlled() && following == null) damage /= 2;
                }
                // A ridable Virs takes no damage at all.
                if (ridable) return DamageRet.Miss;
                // A non-aggressive Virs ignores stomps and hits whose only shot type is
                // invincible.
                if (!aggressive)
                {
                    if (CheckCollisionInfo("stomp") > 0
                       || (shottype.Length == 1 && shottype[0] == (int)ShotType.invincible))
                        return DamageRet.Miss;
                }
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // The cabin sprite shows only on a ridable Virs that nobody controls. Its leg
                // strip frame cycles through 8 columns, advancing every 3 frames.
                if (ridable)
                    if (!IsControlled())
                    {
                        float scale = 1;
                        int legframe = (int)(frame / 3) % 8;
                        // Maps enteringanimation to cabin row 0..2. For example, 0 gives
                        // (int)(-2.8) = -2, then -2 + 1 clamps to 0, while 0.2 gives 0 + 1 = 1.
                        int cabinframe = (int)((enteringanimation - 0.2f) * 14);
                        cabinframe = (int)MathHelper.Clamp(cabinframe + 1, 0, 2);
                        // Once the Virs has been ridden, the last cabin row is always used, and
                        // versions above 0 skip row 0.
                        if (!hasnotbeenridden) cabinframe = 2;
                        if (cabinframe == 0 && version > 0) cabinframe = 1;
                        // The cabin bobs 5 pixels around 75 above position. For Boki it slides
                        // toward 50 above, arriving fully once enteringanimation reaches 2/3.
                        Vector2 cabinposition = position + new Vector2(0, -75 + (float)Math.Sin(frame / 20f) * 5);
                        if (player is Boki)
                            cabinposition = Vector2.Lerp(cabinposition, position + new Vector2(0, -50) * scale, MathHelper.Clamp(enteringanimation * 1.5f, 0, 1));

                        DrawBasic(spriteBatch, texture[29], RoundVector(cabinposition) + SpawnPos(3),
                                new Rectangle(legframe * 32, 231 + cabinframe * 50, 32, 44), 0, Vector2.One * scale * SpawnVector(3), Color.White);
                    }

                // The body is drawn here only for version 0 or on a Shadow background, at full
                // scale with no percent growth.
                if (version == 0 || bg.backgroundType == BackgroundType.Shadow)
                {
                    DrawVirs(spriteBatch, texture, shottexture, position, 1, spawnframe, 0, GetDefaultColor());
                }
            }
            public void DrawVirs(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float scale, int spawnframe, float percent, Color color)
            {
                // percent enlarges the whole figure by a fifth of its value. headoffset circles
                // with radius 30 * scale as frame advances.
                scale += percent / 5f;
                Vector2 headoffset = AngleToVector(frame / 55f - percent + percent) * new Vector2(30f, 30f) * scale;
                Vector2 eyes = new Vector2(70f * direction, 50) * scale + headoffset;
                Vector2 lowereyes = new Vector2(55f * direction, -30) * scale + headoffset;
                // Animation -2 centres the eye and lower-eye offsets horizontally, dropping the
                // facing offset.
                if (animation == -2f)
                {
                    eyes.X = headoffset.X;
                    lowereyes.X = headoffset.X;
                }

                // From here headoffset is reused as the per-piece offset, switching between eyes
                // and lowereyes so that different layers sway with different anchors.
                headoffset = eyes;
                // The rear body bobs up to 5 with the walk cycle and sinks 10 when fully disabled.
                // The front part rises 20 per unit of jumptimer or disabledanimation.
                Vector2 tailback = new Vector2(5f, 30 - Math.Abs(TriangleWaveSin(walktimer / 10f + MathHelper.Pi)) * 5 + 10 * disabledanimation) * scale;
                Vector2 frontpart = tailback + new Vector2(-9, -73 + 20 * jumptimer + 20 * disabledanimation) * scale;
                // Shifts the front part down as the figure shrinks; at scale 0.5 it moves 28
                // lower.
                frontpart.Y += 56 * (1 - scale);

                #region tail and back leg

                Vector2 leg_left = GetLegPos(0);
                // This spawn stretch is used by every piece: spawnframe 20 gives (1, 1),
                // spawnframe 0 gives (0, 8), and spawnframe 10 gives (0.5, 4.5).
                DrawBasicOffset(spriteBatch, texture[29], TruncVector(position + new Vector2(0, 75) * scale + leg_left) + SpawnPos(0) + headoffset,
                    new Rectangle(75, 142, 66, 82), 0, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7) * scale * SpawnVector(0), color,
                    SpriteEffects.None, headoffset);
                headoffset = lowereyes;
                if (version > 0)
                    DrawTail(0, spriteBatch, texture, position, scale, tailback, frontpart, color);
                #endregion

                #region geh
                bool bite = false;
                int skinnum = 29;
                int usedanimation = (int)animation;
                // The sheet holds rows of three 340 x 204 frames. Left-facing frames sit 12
                // animation steps later, and rows past 4 continue on texture 30. For example,
                // animation 5 facing right gives frame 2 of row 3 on texture 29. Facing left it
                // gives 17, that is frame 2 of row 2 on texture 30, and that is the biting set
                // when aggressive and not jumping.
                if (direction < 0) if (usedanimation >= 0) usedanimation += 12;
                int frametoshow = ((usedanimation + 3) % 3);
                int skinframe = (usedanimation + 3) / 3 + 1;
                if (skinframe >= 5)
                {
                    skinframe -= 5;
                    skinnum++;
                    if (aggressive)
                        if (jumptimer <= 0)
                            bite = true;
                }
                // Animation -2 draws a 174-pixel-tall slice starting 30 pixels into the frame,
                // lowered by 15.
                if (animation == -2)
                    DrawBasicOffset(spriteBatch, texture[skinnum], TruncVector(position) + frontpart + SpawnPos(3) + new Vector2(0, 15) + headoffset, new Rectangle(frametoshow * 340, skinframe * 204 + 30, 340, 174), 0, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7) * scale * SpawnVector(3), color,
                        SpriteEffects.None, headoffset);
                else
                    if (!bite) DrawBasicOffset(spriteBatch, texture[skinnum], TruncVector(position) + frontpart + SpawnPos(3) + headoffset, new Rectangle(frametoshow * 340, skinframe * 204, 340, 204), 0, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7) * scale * SpawnVector(3), color,
                        SpriteEffects.None, headoffset);
                    else DrawBasic(spriteBatch, texture[skinnum], TruncVector(position) + frontpart + SpawnPos(3) * scale + headoffset, new Rectangle(frametoshow * 340, skinframe * 204, 200, 204), 0, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7) * scale * SpawnVector(3), color,
                      SpriteEffects.None, new Vector2(340f, 204f) / 2f + headoffset);
                #endregion
                #region spikes
                int toface;
                // Spikes appear only on a non-aggressive Virs and only within two
                // disabledanimation windows. They are drawn only at disabledanimation exactly 1 or
                // for version 0, with left-facing spikes 200 pixels further right on the sheet.
                if (!aggressive)
                {
                    if (disabledanimation > 0.6f || (disabledanimation < 0.3f && disabledanimation > 0.24f))
                    {
                        if (disabledanimation == 1 || version == 0)
                        {
                            toface = 153;
                            if (direction < 0) toface += 200;
                            DrawBasicOffset(spriteBatch, texture[29], TruncVector(position) + frontpart + SpawnPos(3) + new Vector2(-17, -15) * scale + headoffset, new Rectangle(toface, 153, 200, 64), 0,
                                    new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7) * scale * SpawnVector(3), color, SpriteEffects.None, headoffset);
                        }
                    }
                }
                #endregion
                #region eyes back leg
                headoffset = eyes;
                // Picks one of 12 back-leg frames from the left leg's X. X = 20 gives 0, X = 0
                // gives Math.Round(5.5) = 6, and X = -20 gives 11, laid out as 6 columns of 170 by
                // 2 rows of 64.
                int offsetforleg = (int)Math.Round((-leg_left.X * 5.5f / 20f + 5.5f));

                // This shift comes after DrawTail has used tailback, so it moves only the back-leg
                // sprite.
                tailback.X += 20 * scale;
                DrawBasicOffset(spriteBatch, texture[29], TruncVector(position) + tailback + SpawnPos(2) + headoffset, new Rectangle((offsetforleg % 6) * 170, (offsetforleg / 6) * 64, 170, 64), 0,
                    new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7) * scale * SpawnVector(2), color, SpriteEffects.None, headoffset);
                #endregion
                #region front leg
                Vector2 leg_right = GetLegPos(1);
                DrawBasicOffset(spriteBatch, texture[29], TruncVector(position + new Vector2(-5, 75) * scale + leg_right * scale) + SpawnPos(1) + headoffset, new Rectangle(0, 142, 75, 82), 0,
                    new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7) * scale * SpawnVector(1), color, SpriteEffects.None, headoffset);

                headoffset = lowereyes;
                #endregion
                #region mouth
                // The jaw slice starts 200 pixels into the frame, so position is moved by +200 and
                // the origin offset by -200. This keeps it lined up with the left slice drawn
                // earlier.
                headoffset += new Vector2(-200, 0);
                if (bite)
                    DrawBasic(spriteBatch, texture[skinnum], TruncVector(position) + new Vector2(200, 0) + frontpart + SpawnPos(3) + headoffset, new Rectangle(frametoshow * 340 + 200, skinframe * 204, 140, 204), 0, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7) * scale * SpawnVector(3), color,
                        SpriteEffects.None, new Vector2(340f, 204f) / 2f + headoffset);
                #endregion
            }
            public Vector2 SpawnPos(int num)
            {
                // Each part group 0..3 drops in over its own quarter of spawnpercent, starting 300
                // above and settling at 0. At spawnpercent 0.5, group 1 gets 2 - 1 = 1 and sits in
                // place, while group 3 clamps to 0 and is still 300 up.
                return new Vector2(0, (1 - MathHelper.Clamp(spawnpercent * 4 - num, 0.0f, 1.0f)) * -300);
            }
            public Vector2 SpawnVector(int num)
            {
                // Uses the same per-group progress as X scale, so a part grows from zero width as
                // it lands.
                return new Vector2(MathHelper.Clamp(spawnpercent * 4 - num, 0.0f, 1.0f), 1);
            }
            public void DrawTail(int index, SpriteBatch spriteBatch, Texture2D[] texture, Vector2 position, float scale, Vector2 offset, Vector2 bodyoffset, Color color)
            {
                #region tail
                float usedirection = direction;
                // During animations 9 to 12 the tail direction sweeps from plus or minus 1 toward
                // 0. At 10.5 it is 1 - 0.5 = 0.5, negated when facing left.
                if (animation >= 9 && animation < 12)
                {
                    usedirection = 1 + (((animation - 9) / 3) * -1);
                    if (direction < 0) usedirection *= -1;
                }
                // Animation -2 halves the direction and always takes it as positive, whatever the
                // facing.
                if (animation == -2f)
                {
                    usedirection = (Math.Abs(usedirection) / 2);
                }
                position += new Vector2(-25 * usedirection, 30) * scale;
                float previousangle = 0;
                int tailcount = 4;
                Vector2 startpos = new Vector2(position.X, position.Y);
                // The tail is walked twice from the same root. The first pass draws segment
                // sprites for joints 0..2, and the second draws the joint caps for 1..2 and the
                // tip at 3 on top of them.
                for (int x = 0; x < 2; x++)
                {
                    position = startpos;
                    for (int y = 0; y < tailcount; y++)
                    {
                        float angle = 0;
                        // Joints 0 and 2 have fixed angles, while joints 1 and 3 bend from the
                        // joint before them.
                        if (y == 0) angle = MathHelper.ToRadians(90f + usedirection * 15) + y * 0.5f * usedirection;
                        if (y == 1) angle = previousangle - usedirection * -0.2f;
                        if (y == 2) angle = MathHelper.ToRadians(-90f + usedirection * -65);
                        if (y == 3) angle = previousangle + usedirection * -0.4f;

                        // Sway slows toward the root and fades as disabledanimation reaches 1. For
                        // animation -2 it follows enteringanimation instead, and joints 1 and 2
                        // get an extra bend.
                        if (animation != -2f)
                            angle += (float)Math.Sin(frame / (25f - (y * 2))) * 0.1f * (1 - disabledanimation);
                        else
                        {
                            angle += (float)Math.Sin(frame / (25f - (y * 2))) * 0.1f * Math.Max(enteringanimation, 0);
                            if (y == 1)
                                angle += 0.3f;
                            if (y == 2)
                                angle -= 1f;
                        }

                        // At joint 0 previousangle is set before drawing, so its averaged angle
                        // equals its own.
                        if (y == 0) previousangle = angle;

                        float basicscale = 0.8f;
                        if (x == 0)
                        {
                            if (y < tailcount - 1)
                                spriteBatch.Draw(texture[29], position + bodyoffset, new Rectangle(807, 165, 62, 20), color, angle, new Vector2(-15, 10), scale * basicscale * new Vector2(0.7f, 1) * SpawnVector(3), SpriteEffects.None, 0);
                        }
                        if (x == 1)
                        {
                            if (y > 0)
                                if (y < tailcount - 1)
                                    spriteBatch.Draw(texture[29], position + bodyoffset, new Rectangle(754, 151, 37, 49), color, (angle + previousangle) / 2, new Vector2(19, 30), scale * basicscale * SpawnVector(3), SpriteEffects.None, 0);
                        }
                        // The tip is mirrored when it ends right of the root. Within 50 * scale
                        // horizontally it uses the sprite 90 pixels further left.
                        bool flipx = position.X > startpos.X;
                        int xoff = 0;
                        if (Math.Abs((position.X - startpos.X)) < 50 * scale)
                            xoff = 1;
                        if (x == 1)
                            if (y == tailcount - 1)
                                spriteBatch.Draw(texture[29], position + bodyoffset, new Rectangle(654 - (xoff * 90), 151, 82, 70), color, (angle + previousangle) / 2 + MathHelper.Pi, new Vector2(69, flipx ? 45 : 25), scale * basicscale * SpawnVector(3), flipx ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);

                        // Each joint advances 60 * scale * 0.8, which is 48 at scale 1.
                        position += AngleToVector(angle) * 60 * scale * basicscale;

                        previousangle = angle;

                    }
                }
                #endregion
            }
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                // Freezes the animation at frame 0 so the editor preview is still, then puts the
                // running frame back at the end.
                int bkpframe = frame;
                frame = 0;
                // spawnpercent 1 and spawnframe 20 show every part fully landed and unstretched.
                if (version == 0 || bg.backgroundType == BackgroundType.Shadow)
                {
                    spawnpercent = 1;
                    DrawVirs(spriteBatch, texture, shottexture, position, size, 20, 0, Color.White);
                }
                else
                {
                    // The caller's effect and batch are ended and an immediate-mode batch is begun
                    // under VirsEffect so the shader applies to these draws. The caller's effect
                    // and a texture-sorted batch are then restarted, in that order, so later
                    // editor drawing continues as before.
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                    VirsEffect.Begin();
                    VirsEffect.CurrentTechnique.Passes[0].Begin();
                    spawnpercent = 1;
                    DrawVirs(spriteBatch, texture, shottexture, position, size, 20, 0, new Color(1f, 1f, 1f, 1f));
                    spriteBatch.End();
                    VirsEffect.CurrentTechnique.Passes[0].End();
                    VirsEffect.End();

                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.None);
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                }
                frame = bkpframe;
            }
        }
    }
}
