/*
 * A penguin enemy that slides, bounces off platforms and takes hits, in four sizes picked by
 * editor option. SetOptionNum turns the option into facing, starting speed, size, hit points, aura
 * and collision radius, and SetUpgradeNum can then make the biggest size a laser variant in hard
 * mode. HitPlatform mirrors the velocity off a sloped platform and stores its magnitude in
 * speedmagnitude, which sizes Bounce's terrain probe. Damage filters hits by collision info and
 * hitbox before the base class applies them, and it shoves the big penguin hard each time its hit
 * points cross a fifth of hitpointmax. Draw builds small penguins from a frame grid and big ones
 * from layered parts, with pulses and bubbles.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Penguin : Enemy
        {
            /// <summary>
            /// Reflects the velocity off a platform whose surface lies at angle radians. The new
            /// direction works out to 2·angle − oldangle, give or take whole turns, so motion along
            /// the surface is kept and motion into it is reversed. Worked case: on a flat platform
            /// (angle 0), a penguin moving at direction π/2 leaves at −π/2 with the same speed
            /// before damping.
            /// </summary>
            public override void HitPlatform(int index, float platformy, float angle)
            {
                // Every collision point other than index 1 lifts the penguin one pixel before the
                // bounce.
                if (index != 1)
                {
                    position.Y--;
                }

                // Kept in a field rather than a local because Bounce reads it to size its probe.
                speedmagnitude = (float)Math.Sqrt(speed.X * speed.X + speed.Y * speed.Y);
                float oldangle = AngleTo(Vector2.Zero, speed);
                speed = Vector2.Zero;
                // This is the platform's normal. The expression below simplifies to 2·penguinangle
                // − oldangle + π, which equals 2·angle − oldangle modulo a full turn.
                float penguinangle = angle + MathHelper.Pi / 2;
                float newangle = (float)((-2 * oldangle + 4 * penguinangle + Math.PI) / 2 + Math.PI / 2);
                speed += new Vector2((float)Math.Cos(newangle) * speedmagnitude, (float)Math.Sin(newangle) * speedmagnitude);
                // Each bounce keeps 95% of the speed. Once the squared speed falls under 0.2 (a
                // speed under about 0.45), the penguin stops, so repeated bounces settle at rest.
                speed *= 0.95f;
                if (DistanceSq(Vector2.Zero, speed) < 0.2f)
                {
                    speed = Vector2.Zero;
                }
            }

            public override List<Vector2> GetPositionList()
            {
                return list;
            }

            /// <summary>
            /// Samples terrain in a square around position + offset and returns the sum of the
            /// offsets of the solid samples, which points from that spot toward the bulk of nearby
            /// terrain. The half width is ceil(speedmagnitude / 2 + 2), so the probe grows with the
            /// speed HitPlatform last stored: speed 0 gives a 5×5 probe, and speed 4 gives a 9×9
            /// one.
            /// </summary>
            public Vector2 Bounce(Vector2 offset)
            {
                Vector2 bounce = new Vector2();
                int probehalfwidth = (int)Math.Ceiling(speedmagnitude / 2 + 2);
                int total = 0;
                for (int i = -probehalfwidth; i < probehalfwidth + 1; i++)
                {
                    for (int j = -probehalfwidth; j < probehalfwidth + 1; j++)
                    {
                        if (TerrainCheckCamera(position + offset + new Vector2(i, j)))
                        {
                            total++;
                            bounce += new Vector2(i, j);
                        }
                    }
                }
                // A zero sum means either no solid sample or solid samples that cancel out, as
                // when the spot is fully enclosed. Both cases set inwall.
                if (bounce.X == 0 && bounce.Y == 0)
                {
                    inwall = true;
                }

                return bounce;
            }

            /// <summary>
            /// Stomps never hurt. A kick misses on hitbox 0, or on hitbox 1 during a big toss;
            /// otherwise it counts, plays two layered shot sounds and shakes the screen. Any hit
            /// that is not a kick misses on hitbox 1.
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage, Int32 shotid, Int32[] shottype, bool piercedefense = false, float hitintensity = 1f, bool hitdistort = false, float hitknockback = 0f, Vector2 knockbackdir = default(Vector2), int hitboxid = -1)
            {
                if (Main.CheckCollisionInfo("stomp") > 0)
                {
                    return DamageRet.Miss;
                }
                if (Main.CheckCollisionInfo("kick") > 0)
                {
                    int miss = 0;
                    if (Main.CheckCollisionInfo("bigtoss") > 0)
                    {
                        miss = 1;
                    }
                    if (hitboxid == miss)
                    {
                        return DamageRet.Miss;
                    }
                    Scoring.penguinskicked++;
                    Sound.Play("shot1", 1f, 1f, true, position);
                    Sound.Play("shot1", 1f, 0.5f, true, position);
                    ShakeScreen(5, 5);

                    // Knockback below 1 is raised to 1, so every kick that lands shoves the
                    // penguin, and the big one gets double. For example, 0.5 becomes 1 and then 2.
                    if (hitknockback < 1)
                    {
                        hitknockback = 1;
                    }
                    if (isBig)
                    {
                        hitknockback *= 2;
                    }
                }
                else
                {
                    if (hitboxid == 1)
                    {
                        return DamageRet.Miss;
                    }
                }

                // Captured before any adjustment so the loop below can tell which fifths of the
                // bar this hit crossed.
                int oldhitpoints = hitpoints;
                // Applies only to the big laser variant on the UnleashthePenguin level while the
                // Savant player is no longer alive.
                if (isBig && laserpenguin && IsLevel(mission, "UnleashthePenguin") && player is Savant && player.alive == false)
                {
                    //Give a generous window to hit the penguin in the weak point
                    if (hitpoints < damage + 10)
                    {
                        // Raising hit points to damage + 10 leaves 10 after the hit whatever the
                        // damage; for example, damage 25 sets at least 35.
                        hitpoints = damage + 10;
                    }
                }
                DamageRet ret = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                // When that same variant dies with a Savant player, the player gets 600 frames of
                // invincibility with the usual invincibility effect turned off.
                if (isBig && laserpenguin && IsLevel(mission, "UnleashthePenguin") && player is Savant && hitpoints <= 0)
                {
                    player.invincibilityframes = 600;
                    player.noinvinceffect = true;
                }
                if (isBig)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        // Thresholds sit at 0%, 20%, 40%, 60% and 80% of hitpointmax. With the big
                        // penguin's maximum of 340 they are 0, 68, 136, 204 and 272, so a hit
                        // taking it from 280 to 200 crosses two of them and runs this block twice.
                        int reducethreshold = hitpointmax * i / 5;
                        if (oldhitpoints > reducethreshold && hitpoints <= reducethreshold)
                        {
                            if (laserpenguin && IsLevel(mission, "UnleashthePenguin"))
                            {
                                // In the laser variant's level, each crossing clears isMetalTarget
                                // on the enemies locked to type 0 special tiles.
                                foreach (SpecialTile tile in specialobjects)
                                {
                                    if (tile.type == 0)
                                    {
                                        if (tile.lockenemy != null)
                                        {
                                            tile.lockenemy.isMetalTarget = false;
                                        }
                                    }
                                }
                            }
                            // Keeps the current knockback direction but sets its length to 30.
                            knockback = AngleToVector(AngleTo(Vector2.Zero, knockback));
                            knockback *= 30;
                            ShakeScreen(20, 5);
                        }
                    }

                }
                return ret;
            }

            public override void Delete()
            {
                base.Delete();
            }

            /// <summary>
            /// Small penguins use an 8-column grid of 128 px cells on texture 15, so frame 10 is
            /// the cell at x 256, y 128. Big ones are built from 340 px parts of texture 13. The
            /// scale (spawnframe/20, 8 − spawnframe/20·7) goes from (0, 8) at spawnframe 0 to (1,
            /// 1) at 20, stretching the sprite from a thin vertical streak to its normal shape.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                SpriteEffects spriteeffect = SpriteEffects.None;
                // The art faces left, matching even options, so a positive graphicdirection
                // mirrors it.
                if (graphicdirection > 0)
				{
                    spriteeffect = SpriteEffects.FlipHorizontally;
                }

                if (!isBig)
                {
                    DrawBasic(spriteBatch, texture[15], position, new Rectangle((int)frame % 8 * 128, (int)frame / 8 * 128, 128, 128), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * size * 0.5f, GetDefaultColor(), spriteeffect);
                }
                else
                {
                    Vector2 weakpointpos = Vector2.Zero;
                    // While lasertimer is non-negative, the whole laser penguin drifts around a
                    // circle of radius 5.
                    if (laserpenguin && lasertimer>=0)
                    {
                        weakpointpos = AngleToVector(base.frame / 2 * 9f) * 5;
                    }
                    if (laserpenguin)
                    {
                        // The fixed seed makes Next return the same sequence on every draw, so
                        // each bubble keeps its own pulse and sway speeds from frame to frame.
                        Random weakpointrand = new Random(0);
                        for (int i = 0; i < 4; i++)
                        {
                            float bubblescale = (float)Math.Sin(((base.frame * weakpointrand.Next(5, 10))) / 30) * 0.03f + 1;
                            float bubbleangle = (float)Math.Sin(((base.frame * weakpointrand.Next(5, 10))) / 120) * 0.2f;
                            // Each later bubble is 5% smaller and tinted from red toward yellow by
                            // i/3. The bubbles sit a quarter turn apart on a 4 px circle that
                            // rotates with frame.
                            bubblescale -= (float)i / 20;
                            Vector2 bubblepos = AngleToVector((i * MathHelper.Pi * 2 / 4) + (base.frame / 4)) * 4;
                            DrawBasic(spriteBatch, texture[13], position + weakpointpos + bubblepos, new Rectangle(0, 660, 340, 370), bubbleangle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * 1.6f * bubblescale, new Color(1f, (((float)i) / 3), 0, 0), ((i + base.frame / 2) % 2 == 0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(170, 210));
                        }
                    }
                    // Three layers are drawn back to front. Layers 0 and 1 are slightly larger red
                    // pulses at different rates, shown only when damagepercent is at least 0.65
                    // and spawnframe is 20. Layer 2 is the normal sprite on top.
                    for (int i = 0; i < 3; i++)
                    {
                        if (i >= 2 || (damagepercent >= 0.65f && spawnframe == 20))
                        {
                            Color drawcolor = GetDefaultColor();
                            float drawangle = frame * MathHelper.Pi * 2 / 30;
                            if (i < 2)
                            {
                                drawcolor = new Color((float)Math.Sin(frame * (1.3f - i * 0.3f)) * 0.5f + 0.5f, 0, 0, 0);
                            }
                            // The base part rotates only while spawning. The body drawn next spins
                            // a full turn every 30 frames in either state.
                            DrawBasic(spriteBatch, texture[13], position + weakpointpos, new Rectangle(0, 320, 340, 340), spawning ? drawangle : 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * (1.1f - i * 0.05f), drawcolor, SpriteEffects.None);

                            // Column 1 of the sheet holds the normal body and column 2 the laser
                            // variant.
                            int sheetcolumn = 1;
                            if (laserpenguin)
                            {
                                sheetcolumn = 2;
                            }

                            DrawBasic(spriteBatch, texture[13], position + weakpointpos, new Rectangle(340 * sheetcolumn, 320, 340, 340), drawangle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * (1.1f - i * 0.05f), drawcolor, spriteeffect);
                            // The laser strip is added only on the top layer while lasertimer is
                            // non-negative, pivoting at (170, 170).
                            if (laserpenguin && i == 2 && lasertimer >= 0)
                            {
                                DrawBasic(spriteBatch, texture[13], position + weakpointpos, new Rectangle(340 * sheetcolumn, 660, 340, 160), drawangle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * (1.1f - i * 0.05f), drawcolor, spriteeffect, new Vector2(170, 170));
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Editor preview: frame is forced to 0, and editsize replaces the spawn stretch. An
            /// odd option number mirrors the sprite, just as SetOptionNum makes odd options face
            /// right; level flipping is ignored here.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float editsize, Effect effect)
            {
                SpriteEffects spriteeffect = SpriteEffects.None;
                if ((GetOptionNum() % 2) == 1)
				{
                    spriteeffect = SpriteEffects.FlipHorizontally;
                }
                frame = 0;

                if (!isBig)
                {

                    DrawBasic(spriteBatch, texture[15], position, new Rectangle((int)frame % 8 * 128, (int)frame / 8 * 128, 128, 128), 0, Vector2.One * editsize * size * 0.5f, GetDefaultColor(), spriteeffect);
                }
                else
                {
                    DrawBasic(spriteBatch, texture[13], position, new Rectangle(0, 320, 340, 340), 0, Vector2.One * editsize, GetDefaultColor(), SpriteEffects.None);
                    int sheetcolumn = 1;
                    if (laserpenguin)
                    {
                        sheetcolumn = 2;
                    }
                    DrawBasic(spriteBatch, texture[13], position, new Rectangle(340 * sheetcolumn, 320, 340, 340), 0, Vector2.One * editsize, GetDefaultColor(), spriteeffect);
                    if (laserpenguin)
                    {
                        DrawBasic(spriteBatch, texture[13], position, new Rectangle(340 * sheetcolumn, 660, 340, 160), 0, Vector2.One * editsize, GetDefaultColor(), spriteeffect, new Vector2(170, 170));
                    }
                }
            }

            /// <summary>
            /// Options come in pairs: num / 2 picks the size and num % 2 picks the facing, matching
            /// SetOptionNum.
            /// </summary>
            public override string[] GetOptionStrings()
            {
                return new string[] { "Medium, facing left", "Medium, facing right", "Tiny, facing left", "Tiny, facing right", "Big, facing left", "Big, facing right", "Penguin Apocalypse, Left", "Penguin Apocalypse, Right" };
            }

            public override void SetOptionNum(int num)
            {
                // With nosetoption set, every setting stays as it was.
                if (nosetoption)
                {
                    return;
                }

                if ((num % 2) == 0)
				{
                    direction = -1;
                }
                else
				{
                    direction = 1;
                }

                // A horizontally flipped level reverses the facing, so option 0 faces right there.
                if (IsLevelFlippedHorizontally())
                {
                    direction *= -1;
                }

                graphicdirection = direction;
                // The penguin starts moving one unit per update along its facing.
                speed.X = direction;

                // Size is 1, 0.5, 2 or 6 for options 0–1, 2–3, 4–5 and 6–7. Only the last pair
                // makes the penguin big and moves its editor name further up.
                if ((num / 2) == 0)
				{
                    size = 1;
                }
                if ((num / 2) == 1)
				{
                    size = 0.5f;
                }
                if ((num / 2) == 2)
				{
                    size = 2;
                }
                if ((num / 2) == 3)
				{
                    size = 6;
                    isBig = true;
                    editornameoffset = 180;
                }
				else
				{
                    isBig = false;
                    editornameoffset = 32;
                }

                // Hit points scale with size: 20, 10 and 40 for the first three sizes. The big one
                // gets 20·6 = 120, doubled and plus 100, giving 340. The same value becomes
                // hitpointmax, which Damage divides into fifths.
                hitpoints = (int)(20 * size);
                if (isBig)
                {
                    hitpoints *= 2;
                    hitpoints += 100;
                }

                // Aura is 1.5 × size, quartered for the big one (2.25), and the collision radius
                // is 32 × size, 192 when big.
                aurasize = 1.5f * size;
                if (isBig)
                {
                    aurasize /= 4;
                }
                collisionradius[0] = (int)(32 * size);

                // Cleared on each applied option so the penguin starts without the laser;
                // SetUpgradeNum can set it again.
                laserpenguin = false;

                hitpointmax = hitpoints;

                base.SetOptionNum(num);
            }

            public override List<EnemyProperty> GetPropertyList()
            {
                List<EnemyProperty> propertylist = base.GetPropertyList();
                propertylist.Add(new EnemyProperty("Is a penguin", true));
                return propertylist;
            }

            public override string[] GetUpgradeStrings()
            {
                if (isBig)
                {
                    return new string[] { "Normal", "Super Laser" };
                }
                    // Penguins that are not big still return two entries, both empty.
                    return new string[] { "", "" };
            }

            public override int GetUpgradeVersionHard(int version, int upgradenum)
            {
                return base.GetUpgradeVersionHard(version, upgradenum);
            }

            /// <summary>
            /// The laser variant needs all three of the following: big size, upgrade 1, and hard
            /// mode or the hard mode menu. On UnleashthePenguin, when this mission is lastmission,
            /// the music pitch is reset to 0 and MusicPlay restarts the music. The base call comes
            /// after these settings.
            /// </summary>
            public override void SetUpgradeNum(int num)
            {
                if (isBig)
                {
                    if (num == 1)
                    {
                        if (hardmode || InHardModeMenu())
                        {
                            laserpenguin = true;
                            if (IsLevel(mission, "UnleashthePenguin"))
                            {
                                if (mission == lastmission)
                                {
                                    Sound.musicpitch = 0;
                                    Sound.MusicPlay(5, 2, 120, true, 120);
                                }
                            }
                        }                                         
                    }
                }
                base.SetUpgradeNum(num);
            }
        }
    }
}
