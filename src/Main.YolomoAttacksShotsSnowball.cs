/*
 * Yolomo enemy's attacks, wall and floor reactions, drawing, level-editor options and attack
 * names, plus two projectiles: YolomoShot, which sticks to the player and slows them, and
 * Snowball, which falls under gravity. enemytype 0 and 1 choose between two fighters, and version
 * above 0 swaps in different moves and a different sprite sheet. The attack methods only start a
 * move: they reset animationnum, animframe and animtimer and set a timer or flag such as
 * shoryukentimer, shoottimer, blasttimer or hadokencharge, and nothing here advances those
 * afterwards. Draw turns animationnum and animframe into a cell of a ten-column sprite sheet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;

//allow debug info to be removed for final building
using DebugConditionalAttribute = System.Diagnostics.ConditionalAttribute;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Yolomo : Enemy
        {
            /// <summary>
            /// Added to position in Draw, so the sprite is drawn 5 pixels above the enemy's
            /// position.
            /// </summary>
            private static Vector2 positionoffset = new Vector2(0, -5);
            /// <summary>
            /// Each of these tables has 25 entries indexed by animationnum, so animationnum must
            /// stay within 0 to 24. Draw takes the sheet frame as startanimframe plus animframe
            /// times animdirection; for example, animation 8, started by Shoryuken, begins at frame
            /// 30.
            /// </summary>
            private static int[] startanimframe = {20, 0, 57, 50, 55, 60, 64, 64, 30, 40, 40, 0, 19, 19, 71, 74, 75, 60, 64, 64, 76, 80, 84, 76, 80};
            private static int[] maxanimframe = {10, 20, 2, 5, 5, 5, 5, 5, 10, 1, 10, 20, 20, 20, 4, 4, 3, 4, 1, 6, 4, 4, 4, 4, 4};
            private static int[] nextanim = {0, 1, 3, 3, 0, 6, 6, 2, 9, 9, 3, 0, 12, 0, 15, 3, 16, 18, 18, 3, 21, 22, 10, 24, 20};//from start frame for anim
            /// <summary>
            /// A value of -1 plays the animation backwards from its start frame: animation 2 starts
            /// at 57, so animframe 2 shows frame 55.
            /// </summary>
            private static int[] animdirection = {1, 1, -1, 1, 1, 1, 1, -1, 1, 1, 1, 1, -1, -1, 1, -1, 1, 1, 1, 1, 1, 1, 1, 1, 1};
            private static int[] animspeed = {3, 2, 3, 3, 3, 3, 3, 3, 2, 2, 2, 1, 2, 1, 3, 3, 2, 3, 3, 3, 2, 2, 2, 2, 2};
            public static bool tryswap = false;

            public override void HitBottom()
            {
                // Several launch moves set overridegroundtime to 0 when they push the enemy
                // upward; landing sets it back to 3.
                overridegroundtime = 3;
                base.HitBottom();
            }

            public override void HitTop()
            {
                // Only upward speed is cancelled on a ceiling, and a downward speed is kept.
                if (speed.Y < 0)
                    speed.Y = 0;
                base.HitTop();
            }

            public override void HitSide(int side)
            {
                // Walls touched in midair leave the direction unchanged; the new direction takes
                // the opposite sign of side.
                if (onground)
                    traveldirection = -side; //spin recovery with hitting wall
                base.HitSide(side);
            }

            /// <summary>
            /// DrawSpecial draws one additive sprite per kick: pos is an offset from the enemy's
            /// position, angle rotates it, and frame modulo 3 picks one of three 192-pixel cells.
            /// </summary>
            private struct Kick
            {
                public Vector2 pos;
                public float angle;
                public float frame;
            }

            /// <summary>
            /// The horizontal part points against traveldirection and is not normalised. Down is
            /// checked last, so holding both up and down gives Y = 1. For example, traveldirection
            /// -1 with up held returns (1, -1).
            /// </summary>
            private Vector2 GetAim()
            {
                Vector2 toreturn = new Vector2(-traveldirection, 0);;
                if (ControlledUp() == input.hold)
                    toreturn.Y = -1;
                if (ControlledDown() == input.hold)
                    toreturn.Y = 1;
                return toreturn;
            }

            private void Shoryuken()
            {
                // A standing-still enemy never uppercuts. For version above 0, an uncontrolled
                // rider on flyingon does not either.
                if (standstill || (version > 0 && flyingon != null && !IsControlled()))
                    return;
                // An AI enemy that is charging a Hadoken does not interrupt the charge with an
                // uppercut.
                if (hadokencharge && !IsControlled())
                    return;
                // Only a version 0 uncontrolled rider gets here while mounted. It is set to stand
                // still, and the standstill guard then blocks its later Shoryuken, Shoot and Blast
                // calls.
                if (flyingon != null && !IsControlled())
                    standstill = true;
                shotid = NewShotID();
                // Fifteen star particles in green-to-cyan tints, each with a random size below 8
                // and a lifetime of 5 to 14 ticks.
                for (float t = 0; t < 15; t++)
                {
                    float s = (float) rand.NextDouble() * 8;
                    new Particle(this.position, Vector2.Zero, Particle.types.star, s, s, new Color(20, 255, (byte) rand.Next(20, 255), 255), Color.Black, (float) rand.NextDouble() - 0.5f, rand.Next(5, 15), new Vector2(1, 0), new Vector2(1, 0.02f), MathHelper.ToRadians(rand.Next(0, 360)));
                }
                animationnum = 8;
                animframe = 0;
                animtimer = 0;
                // The rest of the class consumes these values; here they are only reset, to a
                // running state of 1 and a delay of 50.
                shoryukentimer = 1;
                shoryukendelay = 50;
                Sound.Play("laser5", 0.7f, 0.3f, true, position);
                // Jumping off a mount pushes the two apart by 8 pixels each. Type 0 moves itself
                // against its facing, and type 1 along it. For example, type 0 facing right moves
                // the mount +8 and itself -8, ending 16 pixels apart.
                if (flyingon != null)
                {
                    if (enemytype == 0)
                    {
                        flyingon.position.X += traveldirection*8;
                        position.X -= traveldirection*8;
                    }
                    else
                    {
                        flyingon.position.X -= traveldirection*8;
                        position.X += traveldirection*8;
                    }
                    flyingon = null;
                }
            }

            private void Shoot()
            {
                if (standstill)
                    return;
                // Version 0 fires rings. A version above 0 type 0 instead starts a Hadoken charge
                // and returns before the ring code.
                if (enemytype == 0 && version > 0)
                {
                    // The AI turns to face the player before charging, unless it is mounted.
                    if (!IsControlled() && flyingon == null)
                    {
                        if (player.position.X < (position.X))
                            traveldirection = -1;
                        else
                            traveldirection = 1;
                    }
                    animationnum = 17;
                    animframe = 0;
                    animtimer = 0;
                    hadokencharge = true;
                    hadokenchargetime = 0;
                    // rand.Next excludes its upper bound, so version 3 picks 220 with 1/4 chance,
                    // then 40 or 100 with 3/8 each. Measured against the GetChargeLevel thresholds
                    // of 20, 70 and 150, the values 40, 100 and 220 fall into levels 1, 2 and 3.
                    if (version == 3)
                    {
                        if(rand.Next(0,4) == 0)
                            chargetarget = 220;
                        else if(rand.Next(0,2) == 0)
                            chargetarget = 40;
                        else
                            chargetarget = 100;
                    }
                    else if (Math.Abs(player.position.X - position.X) > 90)
                    {
                        if(rand.Next(0,3) == 0)
                            chargetarget = 220;
                        else
                            chargetarget = 100;
                    }
                    else
                    {
                        if(rand.Next(0,3) == 0)
                            chargetarget = 100;
                        else
                            chargetarget = 40;
                    }
                    return;
                }
                else if (enemytype == 1 && version > 0)
                {
                    // A grounded AI type 1 never throws rings here. Half the time it pauses for
                    // brickheight to 179 ticks; otherwise it spin-jumps. A controlled or airborne
                    // one falls through to the ring shot below.
                    if (onground && !IsControlled())
                    {
                        if (rand.Next(0, 2) == 0)
                        {
                            moving = false;
                            traveltime = rand.Next(brickheight, 180);
                            return;
                        }
                        else
                        {
                            // Spin jump: animation 2, launch at -7 vertical and 2.2 horizontal in
                            // the facing direction, with spinning set so Draw shows the spin
                            // frames.
                            animationnum = 2;
                            animframe = 0;
                            animtimer = 0;
                            speed.Y = -7;
                            overridegroundtime = 0;
                            speed.X = 2.2f * traveldirection;
                            spinning = true;
                            overridegroundtime = 0;
                            return;
                        }
                    }
                }
                // An AI rider on a mount does not shoot at all.
                if (flyingon != null && !IsControlled())
                {
                    return;
                }
                // The ring effect lasts 40 ticks, twice the 20 Blast uses for type 1.
                RingCharge(40);
                animationnum = 5;
                animframe = 0;
                animtimer = 0;
                shoottimer = 1;
            }

            private void Blast(float angle, float boostspeed)
            {
                // A Blast can't start while standing still or mounted, for any type or version.
                if (standstill || flyingon != null)
                {
                    return;
                }
                // Version above 0 type 0 never blasts. An airborne AI turns the call into a double
                // jump, and every other case does nothing.
                if (enemytype == 0 && version > 0)
                {
                    if (!IsControlled() && !onground)
                    {
                        DoubleJump();
                    }
                    return;
                }
                // A grounded version above 0 type 1 performs the same spin jump as Shoot instead
                // of a blast.
                if (enemytype == 1 && version > 0)
                {
                    if (onground)
                    {
                        animationnum = 2;
                        animframe = 0;
                        animtimer = 0;
                        speed.Y = -7;
                        overridegroundtime = 0;
                        speed.X = 2.2f * traveldirection;
                        spinning = true;
                        overridegroundtime = 0;
                        return;
                    }
                }
                if (enemytype == 1)
                {
                    RingCharge(20);
                }
                // Stores the requested angle and boost strength and keeps the speed before the
                // boost in speedbeforeboost; the boost itself is not applied here.
                blasttimer = 1f;
                animationnum = 5;
                animframe = 0;
                animtimer = 0;
                blastangle = angle;
                blastspeed = boostspeed;
                speedbeforeboost = speed;
            }

            private void DelayJumpKick()
            {
                animationnum = 2;
                animframe = 0;
                animtimer = 0;
                speed.Y = -5;
                overridegroundtime = 0;
                speed.X = 2.2f * traveldirection;
                // The delay is the number of ticks the 2.2 horizontal speed needs to close the gap
                // to 50 pixels from the player. A gap of 116 gives (116 - 50) / 2.2 = 30; a gap of
                // 300 gives about 113, clamped to 30. A gap under 50 gives a negative delay, since
                // only the upper bound is clamped.
                kickdelay = (int) ((Math.Abs(Main.player.position.X - position.X) - 50) / 2.2f);
                if(kickdelay > 30)
                    kickdelay = 30;
            }

            private void DoubleJump()
            {
                // Needs an unused double jump, and the enemy must not be rising faster than 2 per
                // tick. Right after a double jump speed.Y is -6, so another one waits until the
                // rise has slowed.
                if(!hasdoublejump || speed.Y < -2)
                    return;
                // Each of these two AI rolls succeeds 2 times in 3, independently: one turns
                // toward the player, the other sets a kick delay of 20 to 49 ticks.
                if (!IsControlled() && rand.Next(0, 3) > 0)
                {
                    if (player.position.X > (position.X))
                        traveldirection = 1;
                    else
                        traveldirection = -1;
                }
                if (!IsControlled() && rand.Next(0, 3) > 0)
                {
                    kickdelay = rand.Next(20, 50);
                }
                // Version 3 (not randomized, or controlled) fires two level 2 Hadokens, one down
                // and one up, each with a random sideways drift in [-1, 1). It also keeps
                // hasdoublejump, so it can double jump again in midair; every other case spends
                // the jump.
                if (version == 3 && (!Enemy.Randomized || IsControlled()))
                {
                    new Hadoken(position, new Vector2((float) rand.NextDouble() * 2 - 1, 4), 2, true, this)
                    {
                        isPlayerControlled = IsControlled()
                    };
                    new Hadoken(position, new Vector2((float) rand.NextDouble() * 2 - 1, -4), 2, false, this)
                    {
                        isPlayerControlled = IsControlled()
                    };
                    InvertExplosion(0.5f, 20);
                    if (IsControlled())
                    {
                        kickdelay = 40;
                    }
                }
                else
                {
                    hasdoublejump = false;
                }
                speed.Y = -6;
                overridegroundtime = 0;
                speed.X = 3 * traveldirection;
                // Adds one full turn against the facing direction to displayangle.
                displayangle -= (float) Math.PI * 2 * traveldirection;
                for (int i = 0; i < 10; i++)
                {
                    new Particle(position + new Vector2(0, 30) + AngleToVector(RandAngle()) * new Vector2(30, 10), new Vector2(0, (float) rand.NextDouble()), Particle.types.star, 1, 0, Color.White, Color.Yellow, RandUnit()*2, rand.Next(20, 40));
                }
                Sound.Play("ninja", 0.3f, 1, true, position);
                overridegroundtime = 0;
            }

            private void Hadoken()
            {
                float angle = 0;
                // When controlled, up and down tilt the shot by 0.2 radians; holding both cancels
                // to 0. Facing left mirrors the angle around the vertical as PI minus angle.
                if (IsControlled())
                {
                    if (ControlledUp() == input.hold)
                    {
                        angle -= 0.2f;
                    }
                    if (ControlledDown() == input.hold)
                    {
                        angle += 0.2f;
                    }
                    //inverted direction
                    if (traveldirection < 0)
                        angle = (float) Math.PI - angle;
                }
                else
                {
                    // The AI mirrors the displacement to the nearest player into a right-facing
                    // frame and clamps the aim to within 0.2 radians of horizontal. It then
                    // mirrors back, so it only aims slightly up or down, whatever the player's
                    // position.
                    Vector2 displace = GetNearestPlayer(position) - position;
                    if (traveldirection < 0)
                        displace.X = -displace.X;
                    angle = AngleTo(Vector2.Zero, displace);
                    angle = MathHelper.Clamp(angle, -0.2f, 0.2f);
                    if (traveldirection < 0)
                        angle = (float) Math.PI - angle;
                }
                // A randomized AI fires a PandemoniumShot in place of a single Hadoken.
                if (Randomized && !IsControlled())
                {
                    PandemoniumShot(6, GetChargeLevel(), position, angle, true);
                }
                else
                {
                    new Hadoken(position, AngleToVector(angle) * 7, GetChargeLevel(), true, this)
                    {
                        isPlayerControlled = IsControlled()
                    };
                }
                // Recoil pushes the enemy back by the charge level and, when grounded, up by the
                // same amount. Level 0 gives no recoil; in the air, vertical speed is zeroed.
                speed.X = -traveldirection * GetChargeLevel();
                if (onground)
                    speed.Y = -1*GetChargeLevel();
                else
                    speed.Y = 0;
                overridegroundtime = 0;
                // Version 3 reports levels 0, 3, 4 or 5, so there it takes level 4 or more, a raw
                // level of at least 2. Other versions need the top level 3. An unmounted enemy
                // then gets a full-turn display angle, and version 2 a stronger vertical push.
                if (GetChargeLevel() > 3 || (GetChargeLevel() == 3 && version!=3))
                {
                    if (flyingon == null)
                    {
                        if (version == 2)
                            speed.Y *= 1.4f;
                        displayangle = (float)Math.PI*2*traveldirection;
                    }
                }

                // Applies the recoil at once and marks the enemy airborne, so the hop isn't undone
                // by still being on the ground this tick.
                position += speed;
                onground = false;
            }

            private int GetChargeLevel()
            {
                int chargelevel = 0;
                // Thresholds are strict: hadokenchargetime 150 is still level 2 and 151 is level
                // 3. For example, 100 gives level 2, and version 3 adds 2 to make 4; a charge of
                // 20 or less stays 0 even in version 3.
                if (hadokenchargetime > 150) chargelevel = 3;
                else if (hadokenchargetime > 70) chargelevel = 2;
                else if (hadokenchargetime > 20) chargelevel = 1;
                if (version == 3 && chargelevel > 0)
                {
                    chargelevel += 2;
                }
                return chargelevel;
            }

            private void RingCharge(int frames)
            {
                // Type 0 uses warm tints (full red, random green, low blue) and type 1 cool tints
                // (low red, random green, full blue), both for the three rings and the nine stars.
                if (enemytype == 0)
                {
                    for (int t = 0; t < 3; t++)
                    {
                        new Particle(position, Vector2.Zero, Particle.types.ring, (float) rand.NextDouble() * 7 + 1, 0,
                            Color.TransparentBlack, new Color(255, (byte) rand.Next(20, 255), 20, 255), (float) rand.NextDouble() - 0.5f,
                            frames);
                    }
                }
                else
                {
                    for (int t = 0; t < 3; t++)
                    {
                        new Particle(position, Vector2.Zero, Particle.types.ring, (float) rand.NextDouble() * 7 + 1, 0,
                            Color.TransparentBlack, new Color(20, (byte) rand.Next(20, 255), 255, 255), (float) rand.NextDouble() - 0.5f,
                            frames);
                    }
                }
                // Stars live three quarters of the ring time with integer division: 40 gives 30
                // ticks, 20 gives 15.
                for (float t = 0; t < 9; t++)
                {
                    float s = (float) rand.NextDouble()*8;
                    if (enemytype == 0)
                        new Particle(this.position, Vector2.Zero, Particle.types.star, s, s, Color.Black,
                            new Color(255, (byte) rand.Next(20, 255), 20, 255),
                            (float) rand.NextDouble() - 0.5f, frames*3/4, new Vector2(1, 0.02f), new Vector2(1, 0),
                            MathHelper.ToRadians(rand.Next(0, 360)));
                    else
                        new Particle(this.position, Vector2.Zero, Particle.types.star, s, s, Color.Black,
                            new Color(20, (byte) rand.Next(20, 255), 255, 255),
                            (float) rand.NextDouble() - 0.5f, frames*3/4, new Vector2(1, 0.02f), new Vector2(1, 0),
                            MathHelper.ToRadians(rand.Next(0, 360)));
                }
            }

            public override List<Vector2> GetPositionList()
            {
                // Thirteen offsets: the centre, points 20 and 46 pixels left and right, 20 and 40
                // up and down, and the four corners at (±46, ±40).
                return new List<Vector2>
                {
                    new Vector2(0, 0),
                    new Vector2(-20, 0),
                    new Vector2(-46, 0),

                    new Vector2(20, 0),
                    new Vector2(46, 0),

                    new Vector2(0, -20),
                    new Vector2(0, -40),

                    new Vector2(0, 20),
                    new Vector2(0, 40),

                    new Vector2(46, 40),
                    new Vector2(-46, 40),

                    new Vector2(-46, -40),
                    new Vector2(46, -40)
                };
            }

            public override void Delete()
            {
                base.Delete();
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                SpriteEffects flip = SpriteEffects.None;
                // The sheet frames face left, so facing right flips them. Moonwalking and
                // animation 14 each toggle that flip again.
                if (traveldirection > 0)
                    flip = SpriteEffects.FlipHorizontally;
                if (moonwalking)
                    flip ^= SpriteEffects.FlipHorizontally;
                if (animationnum == 14)
                    flip ^= SpriteEffects.FlipHorizontally;
                int fr = startanimframe[animationnum] + animframe * animdirection[animationnum];
                // For airborne version above 0 type 1, spinning with no blast or uppercut running,
                // 3 of every 4 ticks show frames 75 to 77, advancing every 6 ticks. Half of each
                // 8-tick cycle is mirrored, which makes the spin.
                if (enemytype == 1 && version > 0 && frame % 4 < 3 && !onground && spinning && blasttimer <= 0 &&
                    shoryukentimer <= 0)
                    fr = startanimframe[16] + (frame/6) % 3;
                if (enemytype == 1 && version > 0 && frame % 8 < 4 && !onground && spinning && blasttimer <= 0 &&
                    shoryukentimer <= 0)
                    flip ^= SpriteEffects.FlipHorizontally;
                // Shake is zero unless shaking is nonzero; it scales two cosine wobbles of
                // amplitude 1.5 pixels.
                shake.X = (float) Math.Cos(frame*1.7f)*1.5f*shaking;
                shake.Y = (float) Math.Cos(frame*1.2f)*1.5f*shaking;
                Color drawcolor;
                if (IsControlled())
                {
                    // A controlled enemy is drawn yellow (version above 0 type 0), green (version
                    // 0 type 0) or blue (type 1), with alpha from GetControlledAlpha.
                    huechange = true;
                    if (enemytype == 0)
                    {
                        if (version > 0)
                            drawcolor = new Color(1, 1, 0, GetControlledAlpha());
                        else
                            drawcolor = new Color(0, 1, 0, GetControlledAlpha());
                    }
                    else
                        drawcolor = new Color(0, 0, 1, GetControlledAlpha());
                }
                else
                {
                    // Only an unrandomized version 0 type 1 gets the light-blue tint; every other
                    // uncontrolled case uses the default colour.
                    if (enemytype == 0 || version > 0 || Randomized)
                        drawcolor = GetDefaultColor();
                    else
                        drawcolor = new Color(0.3f, 0.75f, 1, GetColorChangeAlpha());
                }
                // Sheet 3 serves version 0 of both types; version above 0 uses sheet 34 for type 1
                // and 35 for type 0.
                int texturenum = 3;
                if (enemytype == 1 && version > 0)
                    texturenum = 34;
                if (enemytype == 0 && version > 0)
                    texturenum = 35;
                // Cells are 96 by 94 with a 95-pixel row pitch, starting 1 pixel down. Frame 57
                // maps to x = 7 × 96 = 672 and y = 5 × 95 + 1 = 476. The scale is (spawnframe/20,
                // 8 - 7 × spawnframe/20): (0, 8) at spawnframe 0 and (1, 1) at 20.
                DrawBasic(spriteBatch, texture[texturenum],
                    position + positionoffset + shake,
                    new Rectangle((fr % 10) * 96, (fr / 10) * 95 + 1, 96, 94), displayangle,
                    new Vector2(spawnframe/20f, 8 - (spawnframe/20f)*7), drawcolor, flip);
            }
            
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // A separate additive batch is opened only when there are kicks, and it is ended
                // before returning.
                if (kicks.Count() > 0)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None,
                        cameramatrix);
                    foreach (var kick in kicks)
                    {
                        // Kick sprites are in three 192-wide cells at y 855 of sheet 35, scaled
                        // 1.5 and rotated by angle plus PI. They are flipped vertically when the
                        // kick points rightward (cosine above 0) so they aren't drawn upside down.
                        DrawBasicOffset(spriteBatch, texture[35], position + kick.pos,
                        new Rectangle((int)(kick.frame%3)*192, 855, 192, 95),
                        kick.angle + (float) Math.PI, Vector2.One*1.5f, Color.White, (Math.Cos(kick.angle) > 0 ? SpriteEffects.FlipVertically : SpriteEffects.None), new Vector2(60,0));
                    }
                    spriteBatch.End();
                }
            }

            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size,
                Effect effect)
            {
                SpriteEffects flip = SpriteEffects.None;
                // Odd option numbers mean facing right, matching SetOptionNum's parity rule.
                if (GetOptionNum()%2 == 1)
                    flip = SpriteEffects.FlipHorizontally;
                int fr = enemytype == 0 ? 1 : 49;
                Color drawcolor;
                if (enemytype == 0 || version > 0)
                    drawcolor = GetDefaultColor();
                else
                    drawcolor = new Color(0.3f, 0.75f, 1, 1 - damagecolor/255f);
                // This local holds a texture index, using the same sheet choice as Draw, and hides
                // the class's frame field inside this method.
                int frame = 3;
                if (enemytype == 1 && version > 0)
                    frame = 34;
                if (enemytype == 0 && version > 0)
                    frame = 35;
                DrawBasic(spriteBatch, texture[frame],
                    position + new Vector2(0, -12)*size,
                    new Rectangle((fr%10)*96, (fr/10)*95 + 1, 96, 94), 0f, Vector2.One*size, drawcolor, flip);
            }

            public override string[] GetOptionStrings()
            {
                // Only type 1 at version 2 or above offers the two extra endless-snowball options,
                // numbered 2 and 3.
                if (enemytype == 1 && version >= 2)
                {
                    return new[] {"Facing left", "Facing right", "Endless snowballs left", "Endless snowballs right"};
                }
                return new[] {"Facing left", "Facing right"};
            }

            public override void SetOptionNum(int num)
            {
                // The parity of num picks the facing, which a horizontally flipped level reverses.
                // num / 2 above 0, options 2 and 3, sets standstill, and that blocks Shoot, Blast
                // and Shoryuken.
                if (num%2 == 0)
                    traveldirection = -1;
                else
                    traveldirection = 1;
                if (IsLevelFlippedHorizontally())
                    traveldirection *= -1;
                if (num/2 > 0)
                    standstill = true;
                else
                    standstill = false;
                base.SetOptionNum(num);
            }

            public override string[] GetAttackNames()
            {
                // Type 1 has five attack names and every other type four; the strings are returned
                // exactly as written.
                if (enemytype == 1)
                    return new[]
                    {
                        "0Super Duper Snow Slinger",
                        "1Blizzard Spin",
                        "Whoooosh",
                        "3Chill Wind",
                        "Subzero Slam"
                    };
                return new[]
                {
                    "2Dragonsoul",
                    "Hurricane Rush",
                    "5Rising Sun",
                    "6Leap of the Salamander"
                };
            }
        }

        public class YolomoShot : EnemyShot
        {
            /// <summary>
            /// In flight, timer counts down from the constructor's type argument as a lifetime.
            /// Once stuck, it is reset to a random hold time.
            /// </summary>
            private int timer;
            private bool stuck;
            private Vector2 stuckposition;
            private bool makeparticles;
            /// <summary>
            /// Runs from 0 to 1 and sets how strongly a stuck shot slows the player each tick.
            /// </summary>
            private float freezepercent;
            /// <summary>
            /// Makes a stuck shot ignore the player's invincibility frames, so dodging doesn't
            /// shorten it.
            /// </summary>
            public bool invincibleoverride;

            public YolomoShot(int type, Vector2 spawnposition, Vector2 spawnspeed, Enemy Owner, float Freezepercent, bool Makeparticles)
            {
                owner = Owner;
                reflectable = false;
                position = spawnposition;
                timer = type;
                speed = spawnspeed;
                freezepercent = Freezepercent;
                makeparticles = Makeparticles;
                Init();
            }

            public override void Init()
            {
                reflectdamage = 2;
                base.Init();
            }

            public override void Update()
            {
                if (stuck)
                {
                    timer--;
                    // A stuck shot moves with the player, keeping the offset it had when it hit.
                    position = player.position + stuckposition;
                    if (player.Powerup(7) || !player.alive) //mischief, or dead
                    {
                        timer -= 3;
                    }
                    else
                    {
                        // The slowdown compounds each tick: freezepercent 1 multiplies slowpercent
                        // by 0.93 and 0.5 by 0.965. It is skipped while the player is dead or has
                        // powerup 7.
                        player.slowpercent *= MathHelper.Lerp(1, 0.93f, freezepercent);
                        if (IsWeather(WeatherEffect.Sunny))
                        {
                            // Sunshine melts the shot three times as fast. For example, a hold
                            // time of 300 lasts 100 ticks in sun without dodging.
                            timer -= 2;
                        }
                    }
                    if (player.invincibilityframes > 0 && !invincibleoverride) //dodging
                    {
                        timer -= 3;
                    }
                    if (!player.alive) timer = 0; //gameover
                    if (timer < 0)
                    {
                        // Setting delete is the only way this shot is removed.
                        delete = true;
                    }
                    if (timer % 6 == 0)
                        new Particle(position, Vector2.Zero, Particle.types.star, 0.5f, 0, Color.White, Color.White, 0, 12);
                }
                else
                {
                    // Checked before moving, so a shot spawned inside terrain or with a negative
                    // type is removed on its first update.
                    if (TerrainCheckCamera(position) || timer < 0)
                    {
                        delete = true;
                        return;
                    }
                    timer--;
                    position += speed;
                    if (isPlayerControlled)
                    {
                        // A controlled shot carries a freeze:240 tag into its enemy collision
                        // check every tick instead of sticking.
                        collisioninfo.Add("freeze:240");
                        CollisionRadiusEnemy(position, 5, rand.Next(0, 2), shotid, shottypes, true, 0, Vector2.Zero,
                            owner);
                    }
                    else
                    {
                        if (CollisionRadiusPlayer(position, 5, 0, owner) > 0 && !inDatabase) //intersect the player
                        {
                            stuck = true;
                            stuckposition = position - player.position;
                            // The hold time runs from 240 to 599 ticks, since the upper bound is
                            // excluded.
                            timer = rand.Next(4*60, 10*60);
                            Sound.Play("shortlaser1", 1f, 1f);
                            Sound.Play("tick", 1f, 0f);
                        }
                    }
                    if (timer % 3 == 0 && makeparticles)
                    {
                        new Particle(position, Vector2.Zero, Particle.types.star, 0.5f, 0, Color.White, Color.White, 0, 30);
                        new Particle(position, speed, Particle.types.star, 0.5f, 0, Color.White, Color.White, 0, 10);
                    }
                }
            }

            public override void Delete()
            {
                base.Delete();
            }

            /// <summary>
            /// Draws nothing: the shot shows only through its star particles.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }
        }

        public class Snowball : EnemyShot
        {
            /// <summary>
            /// Counts up each tick from the constructor's type argument and limits how long the
            /// snowball can pass through terrain.
            /// </summary>
            private int timer;
            private float angle;
            /// <summary>
            /// Shared by every Snowball as the downward speed added each tick.
            /// </summary>
            public static float accel = 0.2f;
            private bool leftground;
            public Snowball(int type, Vector2 spawnposition, Vector2 spawnspeed, Enemy Owner)
            {
                owner = Owner;
                position = spawnposition;
                timer = type;
                speed = spawnspeed;
                Init();
            }

            public override void Init()
            {
                reflectdamage = 2;
                angle = RandAngle();
                base.Init();
            }

            public override void Update()
            {
                speed.Y += accel;
                // The spin follows horizontal speed, 3 radians per unit per tick.
                angle += speed.X*3;
                new Particle(position, AngleToVector(RandAngle())*RandUnit()*3, Particle.types.goo, 1, 0, Color.White,
                    Color.TransparentWhite, RandUnit()*4, rand.Next(4, 6), Particle.priorities.aboveTiles);
                if (!isPlayerControlled)
                {
                    if (!player.projectileimmune && CollisionRadiusPlayer(position, 5, 3, false, 0, owner) == 2)
                    {
                        //dealt damage
                        if(player.hitpoints > 1)
                            player.invincibilityframes = 5;
                        Explode();
                    }
                }
                else
                {
                    if (CollisionRadiusEnemy(position, 5, 5, shotid, shottypes, false, 0.5f, AngleToVector(AngleTo(Vector2.Zero, speed))) != 0)
                        Explode();
                }
                if (TerrainCheckCamera(position))
                {
                    // Terrain breaks the snowball once it has been in open air, or after 20 ticks.
                    // A type 0 snowball spawned inside a wall passes through for up to 20 ticks,
                    // while a type of 20 or more breaks on its first contact.
                    if(timer >= 20 || leftground)
                        Explode();
                    timer++;
                }
                else
                {
                    leftground = true;
                    timer++;
                    // After 30 ticks in sunshine, each tick in open air has a 1 in 4 chance to
                    // melt it into three rising blue droplets, with no squish.
                    if (timer > 30 && IsWeather(WeatherEffect.Sunny) && rand.Next(0, 4) == 0)
                    {
                        delete = true;
                        for (int i = 0; i < 3; i++)
                        {
                            var part = new Particle(position, AngleToVector(RandAngle()) / 2, Particle.types.goo,
                                0.4f, 0.6f + RandUnit() * 0.2f, new Color(0.5f, 0.5f, 1f), Color.TransparentWhite, 0, rand.Next(20, 30));
                            part.draw = true;
                            part.acceleration = new Vector2(0, -0.06f);
                        }
                        Sound.Play("sizzle", 0.3f,RandUnit() * 0.2f + 0.1f);
                    }
                }
                // Falling past 10 pixels below the bottom of the camera view breaks it.
                if(position.Y > cameray + screenheight/camerazoom + 10 && speed.Y > 0)
                    Explode();
                base.Update();
            }

            private void Explode()
            {
                delete = true;
                Sound.Play("squish", 1, 1, true, position);
                for (int i = 0; i < 3; i++)
                {
                    new Particle(position, AngleToVector(RandAngle())*RandUnit()*3, Particle.types.goo, 1.5f, 1.5f, Color.White,
                        Color.TransparentWhite, RandUnit()*4, rand.Next(5, 10), Particle.priorities.aboveTiles);
                }
            }

            public override void Delete()
            {

            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                // Drawn from the 32-by-32 cell at (224, 224) of the shot texture at 0.8 scale,
                // rotated by the spin angle.
                DrawBasicLooped(spriteBatch, shottexture, position,
                    new Rectangle(224,224,32,32), angle, Vector2.One * 0.8f, Color.White);
            }
        }

        public partial class Hadoken : EnemyShot
        {
            private int timer;
            private float angle;
            private ParticleSp light;
            private int level;
            private int piercenum = 1;
            private bool ice;
            private Color color;

            public Hadoken()
            {
                
            }
        }
    }
}
