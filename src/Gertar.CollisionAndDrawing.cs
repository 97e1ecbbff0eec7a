/*
 * Runs the Gertar enemy's collision responses, damage rules, leap aiming, pop-out and latch
 * effects, drawing and level-editor setup. Collision callbacks adjust speed and ground flags first
 * and then hand off to the Enemy base class. PopOut and ClearLockedGround undo the planted state,
 * including the terrain counters it holds. Draw renders the ordinary states through DrawGertar,
 * and DrawSpecial renders the flowery and white variants through the same routine in several
 * shader passes. SetOptionNum reads enemytype, so that must already be set before an editor option
 * is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Gertar : Enemy
        {
            /// <summary>
            /// Sets a ballistic launch toward the nearest collision circle of collidedid. The
            /// circle chosen is the one whose edge, meaning centre distance minus radius, is
            /// closest. If no edge is nearer than 1000, index 0 is used. The speeds come from the
            /// target's offset from the Gertar's centre.
            /// </summary>
            private void AimForEnemy()
            {
                // Copies the position, so the trajectory is worked out from where the Gertar is at
                // the start of the call.
                Vector2 gertarpos = position;

                Vector2 target = collidedid.position;
                int targetindex = default(int);
                float mindistance = 1000;
                for (int i = 0; i < collidedid.collisionradius.Count(); i++)
                {
                    Vector2 potentialpos = collidedid.position + collidedid.collisionoffset[i];
                    float gap = Distance(position, potentialpos) - collidedid.collisionradius[i];
                    if (gap < mindistance) { targetindex = i; mindistance = gap; }
                }
                target += collidedid.collisionoffset[targetindex];

                // Horizontal speed covers the gap in 30 frames but is capped at 5 per frame. For
                // example, dx = 60 gives 2 (30 frames), and dx = 300 is capped to 5, so the flight
                // takes 60 frames.
                float xspeed = MathHelper.Clamp((target.X - gertarpos.X) / 30, -5, 5);
                float dist = target.X - gertarpos.X;
                float gravity = 0.2f;
                // If the target sits at the same X, xspeed and dist are both zero, so t takes the
                // unclamped value of 30 frames instead of dividing zero by zero.
                float t = xspeed != 0 ? dist / xspeed : 30;
                float h = target.Y - gertarpos.Y;
                // Solves h = vy*t + 0.5*g*t² for vy. For example, dx = 60 and dy = 0 give t = 30,
                // so yspeed = (0 - 0.5*0.2*900)/30 = -3. The clamp then keeps the result between
                // -8 and -2.
                float yspeed = ((h - 0.5f * gravity * t * t) / t);
                yspeed = MathHelper.Clamp(yspeed, -8, -2);

                this.speed.Y = yspeed;
                this.speed.X = xspeed;
            }
            /// <summary>
            /// Pulls a planted Gertar out of the ground. It plays three sounds, detaches it, gives
            /// it an upward speed of -5 and blocks collisions for 5 ticks. It also sprays 20
            /// particles tinted between the two circuit colours.
            /// </summary>
            private void PopOut()
            {
                Sound.Play("leaf", 0.8f, 1, true, position);
                Sound.Play("leaf", 0.8f, 0.8f, true, position);
                Sound.Play("maraca", 1f, 1f, true, position);
                RemoveFromBottom();
                cannotattachtime = 0;
                isPlanted = false;
                speed = new Vector2(0, -5);
                nocollisiontime = 5;
                for (int i = 0; i < 20; i++)
                {
                    Color partcolor = Color.Lerp(bg.circuitcolor, bg.circuitcolor2, (float)rand.NextDouble());
                    float angle = RandUnit();
                    // Each particle starts within 15 units of the centre horizontally. Its
                    // direction is the random angle turned back by a quarter turn, and its speed
                    // is a random 0–5.
                    new Particle(position + new Vector2(RandUnit() * 15, 0), AngleToVector(angle - MathHelper.PiOver2) * (float)rand.NextDouble() * 5, 2, 1.5f, 0, partcolor, partcolor, 0, rand.Next(15, 30));
                }
                knockback = Vector2.Zero;
                // Gives back the terrain pixels held while planted. The point reset below matches
                // the unplanted collision point used in SetOptionNum.
                ClearLockedGround();
                platformCollisionPoint = new Vector2[] { new Vector2(0, 19) };
            }
            /// <summary>
            /// Spawns a ring of 10 particles, 36° apart and moving at speed 10. Each fades from
            /// white to magenta for a friendly Gertar, or to green otherwise.
            /// </summary>
            private void LatchOnEffect()
            {
                Sound.Play("leaf", 0.9f, -1, true, position);
                Sound.Play("text", 0.6f, -0.9f, true, position);
                for (int i = 0; i < 10; i++)
                {
                    Vector2 angle = AngleToVector(MathHelper.TwoPi * i / 10) * 10;
                    new Particle(position, angle, 4, 0, 2.5f, Color.White, isFriendly ? Color.Magenta : new Color(0, 1, 0), 0, 15, new Vector2(0.3f, 1), new Vector2(0, 1), AngleTo(Vector2.Zero, angle));
                }
            }

            /// <summary>
            /// Decrements the terrainnochanges counter once for each pixel stored in
            /// lockedgroundpixels, then empties the list. In Mission mode nothing is touched and
            /// the list is kept.
            /// </summary>
            public void ClearLockedGround()
            {
                if (gamemode != GameMode.Mission)
                {
                    foreach (Vector2 v in lockedgroundpixels)
                    {
                        // Rows outside the play height are skipped. X is wrapped horizontally, so
                        // with playwidth 1000, x = -3 maps to (9997 % 1000) = column 997. This
                        // works for x down to -10*playwidth.
                        if (v.Y >= 0 && v.Y < playheight) { terrainnochanges[(int)v.Y * playwidth + (((int)v.X) + playwidth * 10) % playwidth]--; }
                    }
                    lockedgroundpixels = new List<Vector2>();
                }
            }
            /// <summary>
            /// Platform hits are ignored until noplatformtime has run out.
            /// </summary>
            public override void HitPlatform(int index, float platformy, float angle)
            {
                if (noplatformtime == 0) base.HitPlatform(index, platformy, angle);
            }
            public override void HitBottom()
            {
                // A non-viney Gertar gets speed.Y forced to 5 and its vertical knockback made
                // non-positive. A viney one only loses positive Y speed. Both are marked grounded
                // before the base handler runs.
                if (!isViney)
                {
                    speed.Y = 5;
                    knockback.Y = -Math.Abs(knockback.Y);
                }
                else
                {
                    if (speed.Y > 0)
                        speed.Y = 0;
                }
                platformcollided = true;
                onground = true;
                base.HitBottom();
            }

            public override void HitSide(int side)
            {
                // Planted or viney Gertars keep their speed. Otherwise a grounded one hops with
                // speed.Y = -5, and a falling one turns away from the wall, dropping any X speed
                // that still points against its new direction.
                if (!isPlanted && !isViney)
                {
                    if (onground) speed.Y = -5;
                    else if (speed.Y > 0)
                    {
                        direction = -side;
                        if (Math.Sign(speed.X * direction) < 0) speed.X = 0;
                    }
                }
                base.HitSide(side);
            }
            /// <summary>
            /// Cancels upward motion on hitting a ceiling, before the base handler runs.
            /// </summary>
            public override void HitTop() { if (speed.Y < 0) speed.Y = 0; base.HitTop(); }

            /// <summary>
            /// Builds a grid of sample points relative to the centre: x from -13 to 13 and y from
            /// -19 to 37, both in steps of 2. That gives 14 × 29 = 406 points.
            /// </summary>
            public override List<Vector2> GetPositionList()
            {
                List<Vector2> partpos = new List<Vector2>();
                for (int x = -13; x <= 13; x += 2)
                {
                    for (int y = -19; y <= 38; y += 2)
                    {
                        partpos.Add(new Vector2(x, y));
                    }
                }
                return partpos;
            }

            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // Sunny weather halves any hit above 1 with integer division, so 3 becomes 1. This
                // runs before the invincibility check.
                if (IsWeather(WeatherEffect.Sunny) && damage > 1) { damage /= 2; }
                if (invincibletime > 0) return DamageRet.Miss;

                // While both burning and throned, the hit is applied and then thronetime is set
                // back to 10.
                if (burntime > 0 && thronetime > 0)
                {
                    DamageRet dr = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                    thronetime = 10;
                    return dr;
                }

                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }
            public override void Delete()
            {
                base.Delete();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // Points every explosion vine particle at the current shot texture before drawing.
                for (int i = 0; i < explosionvines.Count(); i++)
                {
                    explosionvines[i].particle.texture = shottexture;
                }
                // Flowery non-spore and white Gertars are skipped here because DrawSpecial draws
                // them instead.
                if (!flowery || spore)
                {
                    if (!white)
                    {
                        Color drawcolor = GetDefaultColor();
                        // On fire, the green channel follows the angle and the alpha drops as
                        // damagecolor rises toward 255.
                        if (onfire) { huechange = true; drawcolor = new Color(1, 0.5f + angle * 0.5f, 0, 1 - damagecolor / 255f); }
                        // The zombie tint is set after the fire tint, so it wins. A spore not yet
                        // planted is drawn plain white, and any other zombie is drawn green with
                        // the colour-change alpha.
                        if (zombie)
                        {
                            if (spore && notplantedyet)
                            {
                                huechange = false;
                                drawcolor = new Color(1f, 1f, 1f, 1f);
                            }
                            else
                            {
                                huechange = true;
                                drawcolor = new Color(0, 1, 0, GetColorChangeAlpha());
                            }
                        }
                        DrawGertar(spriteBatch, texture, shottexture, font, drawcolor);
                    }
                }
            }
            private void DrawGertar(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font, Color color)
            {
                SpriteEffects horizontal = SpriteEffects.None;
                int xdirection = 1;
                // The sprite is mirrored only when attached or viney and facing a positive
                // animationdirection. Viney forces xdirection back to 1, so explosion offsets are
                // not mirrored in that state.
                if (attachtime > 0 || isViney)
                {
                    if (animationdirection > 0)
                    {
                        horizontal = SpriteEffects.FlipHorizontally;
                        xdirection = -1;
                    }
                }
                if (isViney)
                {
                    xdirection = 1;
                }
                // Draws 20 pieces, frames 89 to 108, on a sheet 16 tiles wide. Frame 89 is column
                // 9, row 5, so its source is at (576, 320). Each piece moves out along
                // explodespeeds[i] as explodepercent grows.
                if (exploding)
                {
                    int explosionframe = 89;
                    // The scale follows sin(p*1.5π) + 1, and any part above 1 is halved. At p =
                    // 1/3 the raw value 2 becomes 1.5, and at p = 1 it falls to 0, so the pieces
                    // vanish at the end.
                    float mul = (float)Math.Sin(explodepercent * MathHelper.Pi * 1.5f) + 1;
                    if (mul > 1) mul += (1 - mul) * 0.5f;
                    for (int i = 0; i < 20; i++)
                    {
                        DrawBasic(spriteBatch, texture[31], TruncVector(position) + new Vector2(0, -7) + explodespeeds[i] * explodepercent * new Vector2(xdirection, 1), new Rectangle((explosionframe % 16) * 64, (explosionframe / 16) * 64, 64, 64), 0, Vector2.One * (attachtime * 0.2f + 1) * mul, color, horizontal);
                        explosionframe++;
                    }
                }
                else
                {
                    if (isViney)
                    {
                        int frm = ((int)animframe);
                        // Vine frames are 128px tiles in the row at y = 576. The sprite sways by
                        // up to 0.14 rad and grows with spawnframe/20, plus 0.2 per unit of
                        // attachtime.
                        DrawBasic(spriteBatch, texture[31], TruncVector(position) + new Vector2(0, -12), new Rectangle(frm * 128, 576, 128, 128), (float)Math.Sin((float)frame / 30) * 0.14f, new Vector2(spawnframe / 20f, spawnframe / 20f) + Vector2.One * attachtime * 0.2f, color);
                    }
                    else if (!isPlanted)
                    {
                        int index = ((int)animframe);
                        if (attachtime > 0)
                        {
                            // With attachtime at 0.5, for example, the frame is ceil(59.5) = 60.
                            index = (int)Math.Ceiling(48f + 23f * attachtime); // goes from normal to stop to attach.
                        }
                        else
                        {
                            // The XOR makes turning pick the opposite facing half of the sheet, so
                            // the turn frames blend between the two directions.
                            if ((animationdirection > 0) ^ turningaround && !isViney) index += 24;
                            if (turningaround) index += 12;
                        }
                        float patchup = attachtime * 6;
                        if (isViney) patchup = 3;
                        // The scale starts at (0, 8) when spawnframe is 0 and reaches (1, 1) at
                        // 20. The sprite grows from a tall thin line to normal size.
                        DrawBasic(spriteBatch, texture[31], TruncVector(position + offset * patchup) + new Vector2(0, -7), new Rectangle((index % 16) * 64, (index / 16) * 64, 64, 64), angle * attachtime * 0.3f, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) + Vector2.One * attachtime * 0.2f, color, horizontal);
                    }
                    else if (notplantedyet && spore)
                    {
                        // Rotation follows screen X, at 60π radians per screen width, so the spore
                        // spins as it drifts sideways.
                        float timehover = ((this.position.X + camera) / screenwidth) * MathHelper.Pi * 60;
                        // Pass 0 draws a transparent-black silhouette at scale 0.33 behind the
                        // coloured pass 1 at 0.30. Friendly spores skip the silhouette.
                        for (int j = 0; j < 2; j++)
                        {
                            if (j == 0 && isFriendly) continue;
                            // Streamers appear only when speed.Y is above -1 and reach full length
                            // at 2. For example, speed.Y = 0.5 gives 0.5.
                            float myspeed = MathHelper.Clamp((speed.Y + 1) / 3, 0, 1);
                            if (myspeed > 0)
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    float angle = AngleTo(speed, Vector2.Zero);
                                    angle += (float)Math.Sin((float)frame / 15 + i * MathHelper.Pi * 2 / 3) * 0.3f;
                                    // There are two streamers, at full and 2/3 length. Each
                                    // carries three tendrils whose own scales are 1, 2/3 and 1/2.
                                    float streamerscale = 1 / (i / 2f + 1);
                                    streamerscale *= myspeed;
                                    streamerscale *= 0.8f;
                                    DrawBasic(spriteBatch, texture[42], TruncVector(position) + AngleToVector(angle) * (float)this.spawnframe * streamerscale, new Rectangle(0, 0, 128, 128), angle, new Vector2(spawnframe / 20f * streamerscale, spawnframe / 20f / 8) * (0.33f - 0.03f * j), (j == 1 ? color : Color.TransparentBlack), SpriteEffects.None);
                                    for (int k = 0; k < 3; k++)
                                    {
                                        float tendrilangle = angle + (float)Math.Sin((float)frame / 7 + i + k * MathHelper.Pi * 2 / 3) * 0.5f;
                                        float tendrilscale = 1 / (k / 2f + 1);
                                        tendrilscale *= myspeed;
                                        DrawBasic(spriteBatch, texture[42], TruncVector(position) + AngleToVector(angle) * (float)this.spawnframe * streamerscale + AngleToVector(tendrilangle) * this.spawnframe / 2f * tendrilscale, new Rectangle(0, 0, 128, 128), tendrilangle, new Vector2(spawnframe / 20f * tendrilscale, spawnframe / 20f / 8) * (0.33f - 0.03f * j), (j == 1 ? color : Color.TransparentBlack), SpriteEffects.None);
                                    }
                                }
                            }
                            DrawBasic(spriteBatch, texture[42], TruncVector(position), new Rectangle(0, 0, 128, 116), timehover, new Vector2(spawnframe / 20f) * (0.33f - 0.03f * j), (j == 1 ? color : Color.TransparentBlack), SpriteEffects.None);
                        }
                        // sporeface picks one of three face tiles, each with its own vertical
                        // offset (5, 8 or 6 times the spawn scale).
                        if (sporeface == 0)
                        {
                            DrawBasic(spriteBatch, texture[42], TruncVector(position) + (new Vector2(0, spawnframe / 20f) * 5), new Rectangle(512, 128, 128, 128), 0, new Vector2(spawnframe / 20f) * 0.45f, color);
                        }
                        if (sporeface == 1)
                        {
                            DrawBasic(spriteBatch, texture[42], TruncVector(position) + (new Vector2(0, spawnframe / 20f) * 8), new Rectangle(640, 128, 128, 128), 0, new Vector2(spawnframe / 20f) * 0.45f, color);
                        }
                        if (sporeface == 2)
                        {
                            DrawBasic(spriteBatch, texture[42], TruncVector(position) + (new Vector2(0, spawnframe / 20f) * 6), new Rectangle(768, 128, 128, 128), 0, new Vector2(spawnframe / 20f) * 0.45f, color);
                        }
                    }
                    else
                    {
                        // Planted frames start at index 73 on the 64px sheet.
                        int index = 73 + (int)animframe;
                        DrawBasic(spriteBatch, texture[31], TruncVector(position) + new Vector2(0, -12), new Rectangle((index % 16) * 64, (index / 16) * 64, 64, 64), 0, new Vector2(spawnframe / 20f, spawnframe / 20f) + Vector2.One * attachtime * 0.2f, color);
                    }
                }
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // Each pass begins and ends the batch itself, so the batch must not already be
                // begun. The passes are an additive green glow followed by an alpha-blended yellow
                // body, both with enemyEffectH.
                if (flowery && !spore)
                {
                    Effect e = enemyEffectH;
                    Color defaultColor = new Color(0, 1, 0);
                    Color flowerColor = new Color(1, 1, 0);
                    for (int i = 0; i < 2; i++)
                    {
                        spriteBatch.Begin(i == 0 ? SpriteBlendMode.Additive : SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        e.Begin();
                        e.CurrentTechnique.Passes[0].Begin();
                        DrawGertar(spriteBatch, texture, shottexture, null, new Color(i == 0 ? defaultColor : flowerColor, GetColorChangeAlpha()));
                        e.CurrentTechnique.Passes[0].End();
                        e.End();
                        spriteBatch.End();
                    }
                }
                else
                {
                    if (white)
                    {
                        Effect e = enemyEffectH;
                        Color againstColor = Main.HSV(random, 0.5f, 1, 1);
                        Color mainColor = new Color(1, 1, 1);
                        // The white variant uses three passes: an additive glow in a hue taken
                        // from random, then two alpha-blended white passes.
                        for (int i = 0; i < 3; i++)
                        {
                            spriteBatch.Begin(i == 0 ? SpriteBlendMode.Additive : SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                            e.Begin();
                            e.CurrentTechnique.Passes[0].Begin();
                            DrawGertar(spriteBatch, texture, shottexture, null, new Color(i == 0 ? againstColor : mainColor, GetColorChangeAlpha()));
                            e.CurrentTechnique.Passes[0].End();
                            e.End();
                            spriteBatch.End();
                        }
                    }
                }
            }
            /// <summary>
            /// Uses the position argument, not the field. All offsets are scaled by size so the
            /// preview fits the editor.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                Color drawcolor = Color.White;
                if (zombie && huechange) drawcolor = new Color(0, 1, 0, 1);
                if (isViney)
                {
                    DrawBasic(spriteBatch, texture[31], TruncVector(position) + new Vector2(0, -12) * size, new Rectangle(0, 576, 128, 128), 0, Vector2.One * size, drawcolor, SpriteEffects.None);
                }
                else
                {
                    // Index 0 faces left, 24 faces right and 77 is a planted frame.
                    int index = 0;
                    if (isPlanted)
                    {
                        index = 77;
                    }
                    else if (direction > 0)
                    {
                        index += 24;
                    }
                    // Type 1 also draws an extra tile from (960, 384) above the body.
                    if (enemytype == 1) DrawBasic(spriteBatch, texture[31], TruncVector(position) + new Vector2(0, -15) * size, new Rectangle(960, 384, 64, 64), angle * attachtime * 0.3f, Vector2.One * size, drawcolor, SpriteEffects.None);
                    DrawBasic(spriteBatch, texture[31], TruncVector(position) + new Vector2(0, -7) * size, new Rectangle((index % 16) * 64, (index / 16) * 64, 64, 64), angle * attachtime * 0.3f, Vector2.One * size, drawcolor, SpriteEffects.None);
                }
            }
            public override string[] GetOptionStrings()
            {
                if (enemytype == 0) return new string[] { "Standing, facing left", "Standing, facing right", "In ground / falling" };
                return new string[] { "Standing, facing left", "Standing, facing right", "In ground / falling", "Full Bloom" };

            }
            /// <summary>
            /// Wraps num into the option count, so for type 1 num = -1 becomes 3 (Full Bloom). It
            /// then applies that option's facing, planted or viney state.
            /// </summary>
            public override void SetOptionNum(int num)
            {
                base.SetOptionNum(num);
                if (enemytype == 1) num = (num + 4) % 4;
                else num = (num + 3) % 3;
                // Option 0 faces left. For type 1 in the database, direction is turned back to +1
                // while animationdirection stays -1.
                if (num == 0 || (num == 3 && enemytype == 0)) { direction = -1; animationdirection = -1; isPlanted = false; RemoveFromBottom(); if (enemytype == 1 && inDatabase) { direction *= -1; } }
                if (num == 1 || (num == 4 && enemytype == 0)) { direction = 1; animationdirection = 1; RemoveFromBottom(); isPlanted = false; }
                // A planted Gertar collides at its centre point, (0, 0).
                if (num == 2) { isPlanted = true; notplantedyet = true; platformCollisionPoint = new Vector2[] { new Vector2(0, 0) }; }
                // Full Bloom becomes viney and triples both current and maximum hit points.
                if (num == 3 && enemytype == 1) { RemoveFromBottom(); isViney = true; hitpointmax *= 3; hitpoints *= 3; nokillincrement = false; }
                if (enemytype == 0)
                {
                    if (num == 3 || num == 4)
                    {
                        Zombie();
                    }
                }
                // Any unplanted Gertar collides at a point 19 below its centre, the same point
                // PopOut restores.
                if (!isPlanted) platformCollisionPoint = new Vector2[] { new Vector2(0, 19) };
                // Only direction is flipped for mirrored levels. animationdirection is not
                // changed.
                if (IsLevelFlippedHorizontally()) direction *= -1;
            }
        }
    }
}
