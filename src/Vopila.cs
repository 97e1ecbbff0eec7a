/*
 * Handles the two-legged crab enemy: platform contact for its legs, body placement between the
 * legs, editor options and upgrades, and drawing of legs and body from shared sprite sheets.
 * HitPlatform changes leg and body heights; CalculateBodyPosition then places the body 40 units
 * off the leg midpoint. Draw picks the leg frame from leganimation and the body frame from
 * bodyrotation or an attack pose.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;


namespace kitty
{
    public partial class Main
    {
        public partial class Vopila : Enemy
        {
            /// <summary>
            /// index%2 maps each contact index to one of the two legspeed entries. Contacts are
            /// ignored while that leg moves upward (negative Y). Indices 0 and 1 put their leg 5
            /// units above platformy. Higher indices slow the leg and lift both legs and the body
            /// by 2.
            /// </summary>
            public override void HitPlatform(int index, float platformy, float angle)
            {
                if (legspeed[index % 2].Y < 0)
                {
                    return;
                }
                hitplatform[index] = true;
                if (platformCollisionPoint[index].Y > 0)
                {
                    legspeed[index % 2].Y *= 0.8f;

                    if (index <= 1)
                    {
                        leg[index].Y = platformy - 5;
                    }
                    else
                    {
                        legspeed[index % 2].Y -= 0.5f;
                        leg[0].Y -= 2;
                        leg[1].Y -= 2;
                        position.Y -= 2; //dont want the body to collide with the platform. otherwise it uses that position to set the leg
                    }
                }
            }

            void CalculateBodyPosition()
            {
                // The body sits at the leg midpoint plus 40 units along angle minus 90°, so it
                // tilts with the line between the feet; this placement is skipped while
                // HixantSucking returns true.
                angle = AngleTo(leg[0], leg[1]);
                if (!HixantSucking())
                {
                    position = Vector2.Lerp(leg[0], leg[1], 0.5f);
                    position += AngleToVector(angle - MathHelper.ToRadians(90)) * 40;
                }
            }

            /// <summary>
            /// Maps frame 0-7 linearly to 0..1 when direction is above 1, and to -1..0 otherwise
            /// (direction 1 included), e.g. frame 7 gives 1 or 0.
            /// </summary>
            float GetPercentageFromFrame(int frame, int direction)
            {
                if (direction > 1)
                {
                    return MathHelper.Lerp(0, 1, frame / 7f);
                }
                else
                {
                    return MathHelper.Lerp(-1, 0, frame / 7f);
                }
            }

            public override void Delete()
            {
                base.Delete();
            }
            public override string[] GetOptionStrings()
            {
                return new string[] { "Facing left", "Facing right" };
            }
            /// <summary>
            /// Option 0 faces left (-1) and any other faces right (1); a horizontally flipped level
            /// reverses that.
            /// </summary>
            public override void SetOptionNum(int num)
            {
                if (num == 0)
                {
                    direction = -1;
                }
                else
                {
                    direction = 1;
                }
                if (IsLevelFlippedHorizontally())
                {
                    direction *= -1;
                }
                base.SetOptionNum(num);
            }
            public override string[] GetUpgradeStrings()
            {
                if (version == 0)
                {
                    return new string[]
                    {
                        "Gamma (Tankcrab)",
                        "Beta (Hovercrab)",
                    };
                }
                return base.GetUpgradeStrings();
            }
            /// <summary>
            /// Version 0 upgrades to version 2 for upgrade 0 and version 1 for upgrade 1, in the
            /// same order as GetUpgradeStrings' "Gamma" and "Beta".
            /// </summary>
            public override int GetUpgradeVersionHard(int version, int upgradenum)
            {
                if (version == 0)
                {
                    int[] vs = { 2, 1 };
                    return vs[upgradenum];
                }
                return base.GetUpgradeVersionHard(version, upgradenum);
            }
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                SpriteEffects eff = SpriteEffects.None;
                if (GetOptionNum() == 1)
                {
                    eff = SpriteEffects.FlipHorizontally;
                }
                // h is the source x offset into the leg sheet: 0 for version 0 and for controlled
                // enemies, 450 for version 2, 768 (128*6) for the rest.
                int h = 0;
                Color color;
                if (IsControlled())
                {
                    huechange = true;
                    color = new Color(0, 1f, 0, GetColorChangeAlpha());
                }
                else if (version==0)
                {
                    color = GetDefaultColor();
                }
                else if (version==2)
                {
                    h = (150 * 3);
                    color = new Color(1f, 0.5f, 1f, GetColorChangeAlpha());
                }
                else 
                {
                    h = (128 * 6);
                    color = new Color(1f, 1f, 0.3f, GetColorChangeAlpha()); 
                }
                DrawBasic(spriteBatch, texture[20], position, new Rectangle(h, 0, 128, 128), angle, Vector2.One * size, color, eff);
                DrawBasic(spriteBatch, texture[21], position, new Rectangle(0, 0, 256, 128), angle, Vector2.One * size, color, eff);
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // leganimation picks a 128-pixel cell with column leganimation/8 and row
                // leganimation%8, e.g. 13 gives column 1, row 5.
                int x = (int)leganimation / 8;
                int y = (int)leganimation % 8;

                SpriteEffects eff = SpriteEffects.None;

                if (direction > 0)
                {
                    eff = SpriteEffects.FlipHorizontally;
                }

                Vector2 drawpos = position + AngleToVector(angle + MathHelper.ToRadians(90)) * -10;

                Color color;
                if (IsControlled())
                {
                    huechange = true;
                    color = new Color(0, 1f, 0, GetColorChangeAlpha());
                }
                else if (Enemy.Randomized)
                {
                    color = GetDefaultColor();
                }
                else if (version == 0 || version == 3)
                {
                    color = GetDefaultColor();
                }
                else if (version == 2)
                {
                    color = new Color(1f, 0.5f, 1f, GetColorChangeAlpha());
                }
                else
                {
                    // For version 1 (and any other unmatched version), colour cycles over time: h
                    // runs 0..1, so red goes 0.3..1 while blue goes 1..0.3.
                    float h = (float)Math.Sin((frame / 60f)) * 0.5f + 0.5f;
                    color = new Color(h * 0.7f + 0.3f, 1f, 1f - h * 0.7f, GetColorChangeAlpha());
                }
                if (version==0)
                {
                    // The scale (spawnframe/20, 8 - spawnframe/20*7) goes from (0, 8) at
                    // spawnframe 0 to (1, 1) at 20.
                    DrawBasic(spriteBatch, texture[20], drawpos,
                    new Rectangle(x * 128, y * 128, 128, 128),
                    angle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), color, eff);
                }
                if (version == 2)
                {
                    DrawBasic(spriteBatch, texture[20], drawpos,
                    new Rectangle(x * 150 + 450, y * 128, 150, 128),
                    angle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), color, SpriteEffects.None, new Vector2(64, 64));
                }
                if (version == 1 || version == 3)
                {
                    DrawBasic(spriteBatch, texture[20], drawpos,
                    new Rectangle((x + 6) * 128, y * 128, 128, 128),
                    angle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), color, SpriteEffects.None);
                }

                eff = SpriteEffects.None;
                // bodyrotation -1..1 maps to pose 0..14. Poses above 7 are mirrored, e.g. 10
                // becomes 4 flipped. An attackgraphicindex of 0 or more overrides this, and
                // attackdir decides the flip.
                int pos = (int)Math.Round(MathHelper.Lerp(0, 14, (bodyrotation + 1) / 2));
                if (attackgraphicindex >= 0)
                {
                    if (attackdir > 0)
                    {
                        eff = SpriteEffects.FlipHorizontally;
                    }
                    pos = attackgraphicindex;
                }
                else
                {
                    if (pos > 7)
                    {
                        pos = 14 - pos;
                        eff = SpriteEffects.FlipHorizontally;
                    }
                }

                // The body sheet is 4 columns of 256x128 cells, e.g. pose 6 is column 2, row 1.
                int xpos = pos % 4;
                int ypos = pos / 4;

                DrawBasic(spriteBatch, texture[21], drawpos,
                    new Rectangle(xpos * 256, ypos * 128, 256, 128),
                    angle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), color, eff);
            }
            public override void HitBottom()
            {
                platformframe = 2;
            }
            public override string[] GetAttackNames()
            {
                return new string[]
                {
                    "0Spatial Implosion",
                };
            }
        }
    }
}
