/*
 * Defines three enemy-side types nested in Main: a floating boss head, a lobbed bubble shot, and
 * the setup half of a partial enemy class. VaerzetBrain drifts sideways, bounces off terrain,
 * follows the nearest player vertically and fires vertical lightning that summons weakened zombie
 * Gertar enemies. When another object steers it with MoveToTarget, its own AI stops. AcidBubble
 * falls under gravity, waits until it has been clear of terrain once, then explodes with effects
 * that depend on its type. Perbeg sets up its filling kind, immunities and enemy-list
 * registration, and flags its linked instances when it dies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Floating head driven by a Vaerzet owner, which is passed to every player hit check. It
        /// has two modes. In free mode Update runs the drift and lightning AI. Once MoveToTarget
        /// sets ismoving, Update only advances returnpercent, which DrawSpecial uses to shrink the
        /// wings and fade the glow.
        /// </summary>
        public class VaerzetBrain : Enemy
        {
            Vaerzet vaerzet;
            /// <summary>
            /// Set by MoveToTarget and never cleared in this class. While true, Update skips
            /// movement, lightning and terrain bouncing.
            /// </summary>
            public bool ismoving;
            public float angle;
            /// <summary>
            /// Runs from 0 to 1 over 180 updates once ismoving is set. At 1 the wings are drawn at
            /// scale 0 and only the plain pass is drawn.
            /// </summary>
            public float returnpercent;
            /// <summary>
            /// Builds up by 1/200 per frame once speedmult reaches full. A strike happens when it
            /// passes 1, and a successful strike resets it to 0. It also gates movement after frame
            /// 210.
            /// </summary>
            float lightningdelay = 0;
            List<Vector2> collisions;
            float fadeout = 1;
            /// <summary>
            /// Facing value clamped to [-1, 1]. It eases toward the sign of speed.X and selects the
            /// head sprite column and the horizontal flip in DrawSpecial.
            /// </summary>
            float direction;
            public float alpha = 1;
            /// <summary>
            /// Places the head with FindSpawnPoint instead of at pos directly. It registers in both
            /// enemiesbottomlayer (at the front) and enemies. Aura size and the first collision
            /// radius are doubled.
            /// </summary>
            public VaerzetBrain(Vector2 pos, Vector2 speed, Vaerzet vaerzet)
            {
                this.vaerzet = vaerzet;
                // Starts fully facing the initial travel direction, so there is no turn at spawn.
                // A zero speed.X gives 0, which is the front-facing head.
                direction = (float)Math.Sign(speed.X);
                shadowmetal = true;
                enemiesbottomlayer.Insert(0, this);
                drawOnBottom = true;
                // Cached terrain probes used for bouncing at the end of Update.
                collisions = GetPositionList();
                position = FindSpawnPoint(pos);
                aurasize *= 2;
                collisionradius[0] *= 2;
                this.speed = speed;
                enemies.Add(this);
            }
            /// <summary>
            /// Returns 16 probe offsets on a circle of radius 20. The half-step offset ((i + 0.5) /
            /// 16 of a turn) keeps every probe off the axes and off the diagonals. Because of that,
            /// the X-versus-Y test in Update's bounce code is never a tie.
            /// </summary>
            public override List<Vector2> GetPositionList()
            {
                List<Vector2> newlist = new List<Vector2>();
                for (int i = 0; i < 16; i++)
                {
                    newlist.Add(AngleToVector((i + 0.5f) / 16f * MathHelper.TwoPi) * 20);
                }
                return newlist;
            }
            /// <summary>
            /// Order each frame: compute the ramp-in speed factor, turn toward speed.X, charge and
            /// maybe fire lightning, track the player vertically, move, hit the player, run
            /// UpdateBase, then bounce off terrain probes.
            /// </summary>
            public override void Update()
            {
                if (ismoving == true)
                {
                    // Example: 90 updates in steering mode give a returnpercent of 0.5.
                    returnpercent += 1f / 180;
                    if (returnpercent > 1)
                    {
                        returnpercent = 1;
                    }
                    UpdateBase();
                    return;
                }
                // The head is still for the first 60 frames and reaches full speed at frame 120.
                // For example, frame 90 gives 0.5.
                float speedmult = frame / 60f - 1;
                speedmult = MathHelper.Clamp(speedmult, 0, 1);
                // Moving from -1 to 1 takes 80 frames at 1/40 per frame, so a bounce produces a
                // visible turn rather than an instant flip.
                if (speed.X < 0)
                {
                    direction -= 1 / 40f;
                }
                else
                {
                    direction += 1 / 40f;
                }
                direction = MathHelper.Clamp(direction, -1, 1);
                if (speedmult == 1)
                {
                    lightningdelay += 1f / 200;
                }
                // After frame 210, movement is scaled by lightningdelay*4 - 0.5, clamped. Right
                // after a strike (delay 0) the head stops. It starts moving again at delay 0.125
                // (25 frames) and is at full speed by 0.375 (75 frames). For example, delay 0.25
                // gives half speed.
                if (frame > 210)
                {
                    speedmult *= MathHelper.Clamp(lightningdelay * 4 - 0.5f, 0, 1);
                }
                // The charge is checked once before both rays are cast. A reset by the downward
                // ray therefore does not stop the upward ray in the same frame. If neither ray is
                // longer than 50, the charge stays above 1 and the strike is retried every frame.
                if (lightningdelay > 1)
                {
                    bool soundplayed = false;
                    // j = 1 casts downward and j = -1 casts upward.
                    for (int j = 1; j >= -1; j -= 2)
                    {
                        float lightningdistance = 0;
                        Vector2 rayorigin = position;
                        Vector2 rayspeed = new Vector2(0, j);
                        float maxdistance = 700;
                        // Marches in 3-unit steps until terrain is hit or 700 units are covered.
                        // rayorigin ends at the strike point, either just inside terrain or at the
                        // 700 cap.
                        while (!TerrainCheckCamera(rayorigin) && lightningdistance < maxdistance)
                        {
                            lightningdistance += 3;
                            rayorigin += rayspeed * 3;
                        }
                        // Bolts of 50 units or less, for example when a wall is directly below,
                        // produce nothing for that direction.
                        if (lightningdistance > 50)
                        {
                            lightningdelay = 0;
                            // Caps the zombie population. It counts Gertar enemies with
                            // willdropweapon false and picks the one with the highest frame value.
                            int truefearcount = 0;
                            Enemy oldesttruefear = null;
                            for (int i2 = 0; i2 < enemies.Count(); i2++)
                            {
                                if (enemies[i2] is Gertar && enemies[i2].willdropweapon == false)
                                {
                                    truefearcount++;
                                    if (oldesttruefear == null || oldesttruefear.frame < enemies[i2].frame)
                                    {
                                        oldesttruefear = enemies[i2];
                                    }
                                }
                            }
                            // Above 15 such Gertars, the chosen one is killed with no death effect
                            // before the new one is added. The count therefore stays near the cap
                            // instead of growing.
                            if (truefearcount > 15 && oldesttruefear != null)
                            {
                                oldesttruefear.hitpoints = 0;
                                oldesttruefear.nodeatheffect = true;
                                oldesttruefear.Death();
                                oldesttruefear.dead = true;
                                oldesttruefear.spawning = true;
                            }
                            // The summoned enemy is a zombie Gertar that drops no items and has a
                            // third of its normal hitpoints and maximum.
                            Gertar gertar = new Gertar(0, 0, rayorigin, false);
                            gertar.Zombie();
                            gertar.donotspawnitems = true;
                            gertar.hitpoints /= 3;
                            gertar.hitpointmax /= 3;
                            // For the upward bolt, the spawn point is moved down 48 units from
                            // where the ray stopped in the ceiling.
                            if (j < 0)
                            {
                                gertar.position.Y += 4 * 12;
                            }
                            // Shake, flash, thunder and the weapon pickup happen once per strike,
                            // even when both directions succeed.
                            if (soundplayed == false)
                            {
                                ShakeScreen(5, 20);
                                ScreenFlash(0.3f, 9);
                                Sound.Play("lightning", 1, 1, true, position);
                                Sound.Play("lightning", 1, -1, true, position);
                                Sound.Play("lightning", 1, -0.5f, true, position);
                                Sound.Play("zap", 0.8f, -0.3f, true, position);
                                soundplayed = true;
                                if (inDatabase == false)
                                {
                                    new Items.WeaponPickup(position, 5, maxammo / 4, false);
                                }
                            }
                            // Hit checks every 10 units along the bolt from the head toward the
                            // strike point.
                            for (int i2 = 0; i2 < lightningdistance; i2 += 10)
                            {
                                CollisionRadiusPlayer(position + rayspeed * i2, 10, 15, vaerzet);
                            }
                            // Nine layers per bolt. Each layer adds a bolt line, a flare from the
                            // strike point and one spoke of a starburst at the head.
                            for (int i2 = 0; i2 < 9; i2++)
                            {
                                ParticleSp lightning = new ParticleSp(ParticleSpType.Lightning);
                                lightning.position = position;
                                lightning.position2 = rayorigin;
                                lightning.deletetime = 10 + i2;
                                lightning.wrap = false;
                                // Colours cycle through green, cyan and black, in that order,
                                // across the layers.
                                if (i2 % 3 == 0)
                                {
                                    lightning.colortarget = new Color(0f, 1, 0);
                                }
                                else if (i2 % 3 == 1)
                                {
                                    lightning.colortarget = new Color(0f, 1, 1);
                                }
                                else
                                {
                                    lightning.colortarget = new Color(0f, 0, 0);
                                }
                                // Layer widths grow from 1x to 5x and lifetimes from 10 to 18, so
                                // the wide outer layers last longer.
                                lightning.laserwidth *= (1 + i2 / 2f);
                                ParticleSp flare = new ParticleSp(ParticleSpType.Lightning);
                                flare.position2 = rayorigin;
                                // The flare takes a random angle in a half-turn whose side is set
                                // by -j, with speed 5 to 7. It starts two steps out from the
                                // strike point.
                                flare.speed = AngleToVector((float)rand.NextDouble() * MathHelper.Pi * -j) * (5 + (float)rand.NextDouble() * 2);
                                flare.position = rayorigin + flare.speed * 2;
                                flare.deletetime = i2 + 2;
                                flare.laserwidth *= 5;
                                flare.colortarget = lightning.colortarget;
                                // Spokes are spaced a ninth of a turn apart around the head.
                                ParticleSp starburst = new ParticleSp(ParticleSpType.Lightning);
                                starburst.position = position;
                                starburst.position2 = position;
                                float particlelength = 4;
                                starburst.speed = AngleToVector(MathHelper.TwoPi * i2 / 9) * particlelength;
                                starburst.deletetime = rand.Next(5, 10);
                                starburst.deletespeed *= 2;
                                starburst.laserwidth *= 10;
                                // Each spoke is pulled back along its own speed, scaled by the
                                // lifetime of the matching bolt layer.
                                starburst.position -= starburst.speed / (lightning.deletetime + 1 / lightning.deletespeed);
                                starburst.colortarget = lightning.colortarget;
                            }
                        }
                    }
                }
                // The head drifts vertically toward the nearest player only when that player is
                // more than 50 units above or below, which gives a dead zone.
                if (GetNearestPlayer(position).Y < position.Y - 50)
                {
                    speed.Y -= 0.03f;
                }
                if (GetNearestPlayer(position).Y > position.Y + 50)
                {
                    speed.Y += 0.03f;
                }
                speed.Y = MathHelper.Clamp(speed.Y, -1, 1);
                // Actual motion is speed times the ramp and lightning factor times 1.5, so the top
                // vertical speed is 1.5 per frame.
                position += speed * speedmult * 1.5f;
                CollisionRadiusPlayer(position, 20, 10, vaerzet);
                UpdateBase();
                // Each probe inside terrain points speed away from it. Side probes set the sign of
                // X and top or bottom probes set the sign of Y. Using Abs keeps the speed
                // magnitude, so repeated hits cannot reverse the head back into the wall.
                for (int i = 0; i < collisions.Count(); i++)
                {
                    if (TerrainCheckCamera(position + collisions[i]))
                    {
                        if (Math.Abs(collisions[i].X) > Math.Abs(collisions[i].Y))
                        {
                            if (collisions[i].X > 0)
                            {
                                speed.X = Math.Abs(speed.X) * -1;
                            }
                            else
                            {
                                speed.X = Math.Abs(speed.X) * 1;
                            }
                        }
                        else
                        {
                            if (collisions[i].Y > 0)
                            {
                                speed.Y = Math.Abs(speed.Y) * -1;
                            }
                            else
                            {
                                speed.Y = Math.Abs(speed.Y) * 1;
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Steps the head toward pos and is meant to be called every frame until it returns
            /// true. It switches the head into steering mode, makes it invincible and zeroes its
            /// speed. The angle turns by 0.05 radians per call, direction eases toward flip, and
            /// the head moves 4 units per call.
            /// </summary>
            public bool MoveToTarget(Vector2 pos, float angle, float flip)
            {
                invincible = true;
                ismoving = true;
                speed = Vector2.Zero;
                Vector2 prevpoints = pos - position;
                float distance = Distance(Vector2.Zero, prevpoints);
                // WrapAngle picks the shorter way around. It snaps to the target once within 0.05
                // radians.
                float anglediff = MathHelper.WrapAngle(angle - this.angle);
                if (Math.Abs(anglediff) < 0.05f)
                {
                    this.angle = angle;
                }
                else
                {
                    this.angle += Math.Sign(anglediff) * 0.05f;
                }
                // Direction changes by 1/60 per call with no snap.
                if (direction < flip)
                {
                    direction += 1 / 60f;
                }
                if (direction > flip)
                {
                    direction -= 1 / 60f;
                }
                direction = MathHelper.Clamp(direction, -1, 1);
                float travelspeed = 4;
                // Example: from 10 units away the head moves 4, then 4, then snaps the last 2 and
                // returns true on the third call.
                if (distance < travelspeed)
                {
                    position = pos;
                    return true;
                }
                prevpoints.Normalize();
                position += prevpoints * travelspeed;
                return false;
            }
            /// <summary>
            /// Empty on purpose; all rendering is in DrawSpecial.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }
            /// <summary>
            /// Opens its own sprite batches with cameramatrix and ends the last one itself. Passes
            /// 0 to 3 draw the glow through enemyEffect. Pass 4 ends that effect and batch and
            /// draws the plain body in a fresh batch.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // The head pulses between 0.9 and 1.1 and settles to 1 as returnpercent reaches 1.
                float headscale = 1 + (float)Math.Sin(frame / 10f) * 0.1f;
                headscale = MathHelper.Lerp(headscale, 1, returnpercent);
                // The wings pulse at half the head's amplitude and shrink to 0 as returnpercent
                // reaches 1.
                float bodyscale = MathHelper.Lerp(headscale, 1f, 0.5f);
                bodyscale *= 1 - returnpercent;
                // Example: |direction| = 1 gives column 0, 0.5 gives 1 (truncated from 1.5), and 0
                // gives column 3.
                int texx = 3 - (int)(Math.Abs(direction) * 3);
                texx = (int)MathHelper.Clamp(texx, 0, 3);
                SpriteEffects effect = SpriteEffects.None;
                if (direction > 0)
                {
                    effect = SpriteEffects.FlipHorizontally;
                }
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                enemyEffect.Begin();
                enemyEffect.CurrentTechnique.Passes[0].Begin();
                // Four glow copies circle the body 3 units out, rotating with frame/60. Their tint
                // pulses with the sine and fades to transparent black as returnpercent rises.
                for (int a = 0; a < 5; a++)//glow
                {
                    // On the Shadow background, only the final plain pass is drawn, and it uses
                    // black instead of white.
                    if (a != 4 && bg.backgroundType == BackgroundType.Shadow)
                    {
                        continue;
                    }
                    Vector2 relativepos2;
                    Color glowcolor2;
                    if (a == 4)
                    {
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        glowcolor2 = new Color(1, 1, 1, alpha);
                        if (bg.backgroundType == BackgroundType.Shadow)
                        {
                            glowcolor2 = new Color(0, 0, 0, alpha);
                        }
                        relativepos2 = Vector2.Zero;
                    }
                    else
                    {
                        float colorfloat = (float)Math.Sin(frame / 10f);
                        Color tintback = new Color(1, colorfloat, colorfloat, 0);
                        tintback = Color.Lerp(tintback, Color.TransparentBlack, returnpercent);
                        glowcolor2 = tintback;
                        relativepos2 = AngleToVector(a * MathHelper.TwoPi / 4 + frame / 60f) * 3;
                    }
                    // Once returnpercent reaches 1, the glow passes draw nothing. Pass 4 still
                    // draws the body, with the wings at scale 0.
                    if (a == 4 || returnpercent < 1)
                    {
                        // The wing on the side the head faces is drawn at full size and the far
                        // wing at 0.8. For example, direction 1 gives leftside 1 and rightside
                        // 0.8.
                        float leftside = MathHelper.Lerp(0.8f, 1f, (direction + 1) / 2);
                        float rightside = MathHelper.Lerp(0.8f, 1f, (-direction + 1) / 2);
                        // There are 12 wing frames, one every 3 game frames, laid out 10 per row
                        // on a 98x92 grid. Frames 10 and 11 are on the second row.
                        int auraframe = frame / 3;
                        auraframe %= 12;
                        spriteBatch.Draw(vaerzet.tex[1], position + relativepos2, new Rectangle(auraframe % 10 * 98, auraframe / 10 * 92, 98, 92), glowcolor2, angle + MathHelper.PiOver2 / 2 * 3 + direction * 0.7f, new Vector2(30, 64), bodyscale * leftside, SpriteEffects.None, 0f);
                        // The second wing runs 6 frames out of phase. It uses a mirrored pivot (68
                        // = 98 - 30) and a horizontal flip.
                        auraframe += 6;
                        auraframe %= 12;
                        spriteBatch.Draw(vaerzet.tex[1], position + relativepos2, new Rectangle(auraframe % 10 * 98, auraframe / 10 * 92, 98, 92), glowcolor2, angle - MathHelper.PiOver2 / 2 * 3 + direction * 0.7f, new Vector2(68, 64), bodyscale * rightside, SpriteEffects.FlipHorizontally, 0f);
                        // The head is drawn last so it sits over the wings. It is pivoted at its
                        // centre and picked from a strip of 90x78 cells starting at x 13, y 926.
                        spriteBatch.Draw(vaerzet.tex[0], position + relativepos2, new Rectangle(13 + 90 * texx, 926, 90, 78), glowcolor2, angle, new Vector2(45, 39), headscale, effect, 0f);
                    }
                }
                // Closes the batch opened by pass 4.
                spriteBatch.End();
            }
        }
        /// <summary>
        /// Bubble shot that falls under gravity and leaves a trail. It explodes when it touches
        /// terrain (after clearing it once), when it hits a target, or when explode is set. Type
        /// and player control choose the colours and the extra effects on explosion.
        /// </summary>
        public class AcidBubble : EnemyShot
        {
            /// <summary>
            /// Private age counter, used for the launch grace period, particle timing and the draw
            /// scale ramp.
            /// </summary>
            int frame;
            /// <summary>
            /// Becomes true once the bubble has been out of terrain after frame 5. Until then,
            /// touching terrain does not detonate it, so a bubble fired from inside ground can get
            /// out.
            /// </summary>
            public bool leftground;
            List<Vector2> collision;
            public bool explode;
            public bool noexplodeeffects;
            public float sizemult = 1;
            BubbleType bubbletype;
            public enum BubbleType
            {
                Normal,
                Acid,
                Fire
            }
            /// <summary>
            /// The probes are 4 offsets, 15 units out at right angles.
            /// </summary>
            public AcidBubble(Vector2 pos, Vector2 spd, bool sound, BubbleType type, Enemy owner)
            {
                bubbletype = type;
                collision = new List<Vector2>();
                for (int i = 0; i < 4; i++)
                {
                    collision.Add(AngleToVector(i / 4f * MathHelper.TwoPi) * 15);
                }
                this.owner = owner;
                position = pos;
                speed = spd;
                if (sound == true)
                {
                    Sound.Play("blub", 1, 1, true, position);
                }
                enemyshots.Add(this);
            }
            public override void Update()
            {
                frame++;
                // Constant downward acceleration, applied before base.Update.
                speed.Y += 0.08f;
                base.Update();
                Color color1;
                Color color2;
                // Player control overrides the type for colour choice. The last branch covers
                // Fire.
                if (isPlayerControlled)
                {
                    color1 = new Color(0, 0, 1, 1);
                    color2 = new Color(0.5f, 1, 1, 1);
                }
                else if (bubbletype == BubbleType.Normal)
                {
                    color1 = new Color(0, 1, 0, 1);
                    color2 = new Color(0.5f, 1, 0.5f, 1);
                }
                else if (bubbletype == BubbleType.Acid)
                {
                    color1 = new Color(1, 1, 1, 1);
                    color2 = Color.TransparentWhite;
                }
                else
                {
                    color1 = new Color(1, 0, 0, 1);
                    color2 = new Color(1f, 0.5f, 0, 1);
                }
                // Acid leaves a slow, small particle with a strong colour bias. Other types leave
                // a larger, faster one.
                if (bubbletype == BubbleType.Acid)
                {
                    Particle p = new Particle(position + speed, AngleToVector(RandAngle()) / 2, 5, 0.4f, 0, color2, color1, RandUnit() * 0, rand.Next(20, 40), Vector2.One, Vector2.One, 0, 5);
                    p.colorbias = 3;
                }
                else
                {
                    new Particle(position + speed, AngleToVector(RandAngle()), 12, 0.7f, 0, color2, color1, RandUnit() * 4, rand.Next(5, 30), 5);
                }
                // Every 7 frames an additive glow is moved from the particles list to
                // particlesunder so it renders beneath other particles.
                if (frame % 7 == 0)
                {
                    if (bubbletype == BubbleType.Fire)//Fire
                    {
                        ParticleIthirandh fire = new ParticleIthirandh(position, 1, 1, 1, true, 30, Color.Red, true, SpriteBlendMode.Additive);
                        Main.particles.Remove(fire);
                        Main.particlesunder.Add(fire);
                    }
                    else
                    {
                        ParticleIthirandh additive = new ParticleIthirandh(position, 1, 1, 1, true, 30, color1, true, SpriteBlendMode.Additive);
                        Main.particles.Remove(additive);
                        Main.particlesunder.Add(additive);
                    }
                    
                }
                // The probes only flag terrain contact here. Whether that detonates the bubble
                // depends on leftground below.
                bool blockcollision = false;
                for (int i = 0; i < collision.Count(); i++)
                {
                    if (TerrainCheckCamera(position + collision[i]))
                    {
                        blockcollision = true;
                    }
                }
                if (blockcollision == false && leftground == false && frame > 5)
                {
                    leftground = true;
                }
                // Enemy bubbles test the player, unless the player is projectile-immune, and count
                // a hit only when the call returns 2. Player-controlled bubbles test enemies and
                // count any nonzero result. Either hit forces detonation regardless of leftground.
                if (isPlayerControlled == false)
                {
                    if (player.projectileimmune == false && CollisionRadiusPlayer(position, 5, 15, owner) == 2)
                    {
                        blockcollision = true;
                        leftground = true;
                    }
                }
                else
                {
                    if (CollisionRadiusEnemy(position, 5, reflectdamage, shotid, shottypes) != 0)
                    {
                        blockcollision = true;
                        leftground = true;
                    }
                }
                if ((blockcollision == true && leftground == true) || explode == true)
                {
                    // Enemy acid bubbles spill 15 lava patches. Each starts 10 units behind the
                    // bubble along its travel, jittered by -30 to 29 on each axis and converted to
                    // wrapped screen X. It is then stepped back against the travel direction up to
                    // 3 times, 10 units each, while still inside terrain.
                    if (bubbletype == BubbleType.Acid && noexplodeeffects == false && isPlayerControlled == false)
                    {
                        Vector2 startpos = position - AngleToVector(AngleTo(Vector2.Zero, speed)) * 10;
                        Vector2 rayspeed = AngleToVector(AngleTo(Vector2.Zero, speed)) * -10;
                        for (int j = 0; j < 15; j++)
                        {
                            // Subtracting camera turns world X into the terrain's screen X. The
                            // wrap loops then bring it into [0, playwidth). Y is not wrapped.
                            Point raypos = new Point((int)(startpos.X + rand.Next(-30, 30) - camera), (int)(startpos.Y + rand.Next(-30, 30)));
                            while (raypos.X < 0)
                                raypos.X += playwidth;
                            while (raypos.X >= playwidth)
                                raypos.X -= playwidth;
                            for (int i = 0; i < 3 && TerrainCheck(raypos); i++)
                            {
                                raypos.X += (int)(rayspeed.X);
                                raypos.Y += (int)(rayspeed.Y);
                            }
                            // Each patch is snapped to the lava grid and is 6 cells tall.
                            SpecialTile lav = CreateLava(new Point(0, 0), new Point(0, 0), new Rectangle(raypos.X / lavawidth * lavawidth, raypos.Y / lavaheight * lavaheight, lavawidth, lavaheight * 6));
                            lav.lavacolor = 5;
                        }
                    }
                    // Fire bubbles scatter napalm in an even ring: 10 pieces, or 5 when
                    // player-controlled. Each has outward speed 4.
                    if (bubbletype == BubbleType.Fire && noexplodeeffects == false)
                    {
                        int firenum = 10;
                        if (isPlayerControlled)
                        {
                            firenum = 5;
                        }
                        float startdir = 0;
                        for (int i = 0; i < firenum; i++)
                        {
                            Vector2 relativepos = AngleToVector(i * MathHelper.TwoPi / firenum + startdir) * 4;
                            // A piece spawns only if points 4 and 8 units out are both clear, so
                            // no napalm starts inside walls.
                            if (TerrainCheckCamera(position + relativepos) == false && TerrainCheckCamera(position + relativepos * 2) == false)
                            {
                                // Lifetime is 90 to 119 frames, doubled outside the database view.
                                // Shot id and player control are copied so the damage source stays
                                // the same.
                                FluffNapalm fire = new FluffNapalm(position, relativepos, rand.Next(90, 120) * (inDatabase ? 1 : 2), owner);
                                fire.shotid = shotid;
                                fire.isPlayerControlled = isPlayerControlled;
                            }
                        }
                    }
                    // ExplosionSize may change the radius after SunExplosion. All the particles,
                    // the sound and the damage below use the returned value.
                    float explosionradius = 70 * sizemult;
                    SunExplosion(position, explosionradius);
                    explosionradius = ExplosionSize(position, explosionradius);
                    new ParticleIthirandh(position, 2 * sizemult, 8, 14, true, (int)(30 * sizemult), color1, true, SpriteBlendMode.Additive);
                    new ParticleIthirandh(position, 2 * sizemult, 8, 14, true, (int)(30 * sizemult), color1, true, SpriteBlendMode.AlphaBlend);
                    float spawnratio = 1.2f;
                    for (int i = 0; i < 8; i++)
                    {
                        new Particle(position, AngleToVector(RandAngle()) * spawnratio * explosionradius / 50, 0, spawnratio * explosionradius / 25, 0, Color.White, color1, RandUnit() * 2, (int)(rand.Next(10, 20) * sizemult)).Update();
                        new Particle(position, Vector2.Zero, 2, spawnratio * explosionradius / 5, spawnratio * explosionradius / 5, Color.White, color1, RandUnit() * 2, rand.Next(10, 30), new Vector2(1, 0.1f), new Vector2(1, 0), RandAngle()).Update();
                    }
                    Color c1 = Color.White;
                    Color c2 = Color.White;
                    new ParticleFireExplosion(position, AngleToVector(RandAngle()) * spawnratio * explosionradius / 280, (int)(30 * sizemult), spawnratio * explosionradius / 25, spawnratio * explosionradius / 25, color1, c1, c2, false);
                    new ParticleFireExplosion(position, AngleToVector(RandAngle()) * spawnratio * explosionradius / 280, (int)(30 * sizemult), spawnratio * explosionradius / 50, spawnratio * explosionradius / 25, color1, c1, c2, false);
                    new ParticleFireExplosion(position, AngleToVector(RandAngle()) * spawnratio * explosionradius / 280, 10, spawnratio * explosionradius / 55, spawnratio * explosionradius / 10, color1, c1, c2, false);
                    // Volume reaches full (times 0.75) at a radius of 50 or more, so the default
                    // 70 is full volume. Pitch is 0.3 plus or minus 0.3.
                    Sound.Play("explode", MathHelper.Clamp(explosionradius / 50, 0, 1) * 0.75f, RandUnit() * 0.3f + 0.3f, true, position);
                    // Area damage uses the same side split as the contact test: enemies for player
                    // shots, and the player for enemy shots unless projectile-immune.
                    if (isPlayerControlled)
                    {
                        CollisionRadiusEnemy(position, (int)explosionradius, reflectdamage, shotid, shottypes);
                    }
                    else
                    {
                        if (player.projectileimmune == false)
                        {
                            CollisionRadiusPlayer(position, (int)explosionradius, 10, owner);
                        }
                    }
                    ShakeScreen(10, 4);

                    CheckIfExplosionCreatesLavaPillar(position);
                    delete = true;
                }
                // Without vertical looping, a bubble is removed 50 units below the play area. With
                // looping, it is removed when it leaves the screen.
                if (position.Y > playheight + 50 && !loopvertically)
                {
                    delete = true;
                }
                if (loopvertically && !OnScreen(position, 50))
                {
                    delete = true;
                }
                // The trail sparks are skipped on the frame the bubble is deleted. Each spark
                // fades to the same colour with zero alpha.
                if (delete == false && frame % 2 == 0)
                {
                    Color bottomcolor;
                    if (isPlayerControlled)
                    {
                        bottomcolor = new Color((float)rand.NextDouble() * 0.5f, (float)rand.NextDouble() * 0.5f + 0.5f, 1);
                    }
                    else if (bubbletype == BubbleType.Normal)
                    {
                        bottomcolor = new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble());
                    }
                    else if (bubbletype == BubbleType.Acid)
                    {
                        bottomcolor = new Color((float)rand.NextDouble() * 0.5f + 0.5f, (float)rand.NextDouble() * 0.5f + 0.5f, (float)rand.NextDouble() * 0.5f + 0.5f);
                    }
                    else
                    {
                        bottomcolor = new Color(1f, (float)rand.NextDouble(), (float)rand.NextDouble());
                    }
                    Particle p = new Particle(position, speed, 0, 0f, 1.7f, Color.Lerp(bottomcolor, Color.White, 0.5f), new Color(bottomcolor, (byte)0), RandUnit() * 3, 10, Vector2.One, Vector2.One, RandAngle(), 3);
                    p.draw = true;
                    p.colorbias = 0.7f;
                    p = new Particle(position, speed, 0, 0f, 1.2f, Color.White, new Color(bottomcolor, (byte)0), RandUnit() * 3, 10, Vector2.One, Vector2.One, RandAngle(), 3);
                    p.draw = true;
                    p.colorbias = 0.7f;
                }
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                // The sprite spins at frame/3 and grows from 0 to 1.5 over the first 10 frames.
                // For example, frame 5 gives 0.75.
                DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(321, 449, 30, 30), frame / 3f, Vector2.One * Math.Min(frame / 10f, 1) * 1.5f, Color.Black);
            }
        }
        public partial class Perbeg : Enemy
        {
            FillingType fillingtype;
            int fliptype = -1;
            Vector2 move;
            float movetime;
            int movedir;
            int framesuntilflip = -1;
            float rotationspeed = 1;
            int totaltraveltime = 128;
            List<SpecialTile> barrier;
            List<LeetheeTripwire> wire;
            /// <summary>
            /// Linked Perbegs that Death flags as connectiondead. Null means there is nothing to
            /// notify.
            /// </summary>
            List<Perbeg> connections;
            float flipframe;
            Vector2 eyeoffset = Vector2.Zero;
            float rotation;
            bool hasHorizontalConnection;
            bool hasVerticalConnection;
            public bool connectiondead;
            /// <summary>
            /// Static, so it is shared by every Perbeg. Each constructor run outside edit mode
            /// resets it to 0.
            /// </summary>
            public static int editorscrolltimer = 0;
            int counterattacktime;
            float spawnpercent;
            /// <summary>
            /// Static and replaced with a new empty list by each constructor, so every instance
            /// shares whichever list was made last.
            /// </summary>
            static List<Vector2> zappos;
            /// <summary>
            /// Sets the filling kind, drops, hitpoints and immunities. The new instance is added to
            /// enemies only when its Y is strictly inside the play height, or when the level loops
            /// vertically. A true layer puts it at the front of the list instead of the end.
            /// </summary>
            public Perbeg(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                if(editmode == false)
                {
                    editorscrolltimer = 0;
                }
                enemytype = type;
                // The enemy type value maps straight to a filling kind (0 Barrier, 1 Solid, 2 Wire). A
                // value outside 0 to 2 gives an unnamed kind that falls into all the non-Wire
                // branches.
                fillingtype = (FillingType)type;
                position = spawnposition;
                // Wire drops come from {5, 7} and Barrier drops from {7}. Other kinds keep the
                // default drop list.
                if(fillingtype == FillingType.Wire)
                {
                    weapondroplist = new int[] { 5, 7 };
                }
                if(fillingtype == FillingType.Barrier)
                {
                    weapondroplist = new int[] { 7 };
                }
                // Wire health scales with brickheight. All other kinds get a flat 30.
                if (fillingtype == FillingType.Wire)
                {
                    hitpoints = 1 * brickheight;
                }
                else
                {
                    hitpoints = 30;
                }
                Init();
                zappos = new List<Vector2>();
                processoffscreen = true;
                freezeimmune = true;
                acidimmune = true;
                spikeimmune = true;
                lavaimmune = true;
                lavapillarimmune = true;
                // Only the Wire kind can be stomped.
                if (fillingtype != FillingType.Wire)
                {
                    immunetostomp = true;
                }
                interactWithPerbegs = true;
                movedir = 1;
                rotation = (float)rand.NextDouble();
                if (position.Y > 0 && position.Y < playheight || loopvertically == true)
                {
                    if (layer)
                    {
                        enemies.Insert(0, this);
                    }
                    else
                    {
                        enemies.Add(this);
                    }
                }
            }
            public override void Init()
            {
                base.Init();
            }
            /// <summary>
            /// Skips the spawn-in phase. It sets spawnframe to 20 and clears spawning on the first
            /// call.
            /// </summary>
            public override void Spawning()
            {
                spawnframe = 20;
                spawning = false;
            }
            /// <summary>
            /// Flags each linked Perbeg before the base death runs.
            /// </summary>
            public override void Death()
            {
                if(connections != null)
                {
                    foreach(Perbeg p in connections)
                    {
                        p.connectiondead = true;
                    }
                }
                base.Death();
            }
            /// <summary>
            /// Counts spawnframe down by one per call and clears spawning at 0 or below. From the
            /// 20 set in Spawning, that takes 20 calls.
            /// </summary>
            public override void DeSpawning()
            {
                spawnframe--;
                if (spawnframe <= 0)
                {
                    spawning = false;
                }
            }
        }
    }
}
