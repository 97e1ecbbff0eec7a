/*
 * Renders the Virs enemy and handles its editor options and debris burst, and defines its two
 * projectile types. The Virs draw routine runs several separate SpriteBatch passes, each opened
 * and closed together with its effect pass: the body and red trail, a purple line flourish for the
 * Savant player, an entry aura, and a ride prompt. State shared across passes is put back before
 * returning: the device blend function goes back to Add after Min or ReverseSubtract passes, and
 * the "coloradd" parameter of enemyEffectS is restored at the end. VirsShot is created with a
 * muzzle burst, then each Update checks hits and terrain and, once deleted, emits its explosion,
 * sounds and terrain damage; its visuals come from DrawSpecial and DrawTrail, since Draw is empty.
 * VirsSuperShot only sets up its starting state here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
    ////////////VIRS CLASS///////////////
    ////////////////////////////////////////////////////
    public partial class Virs : Enemy
    {
        /// <summary>
        /// Draws every layer of the Virs in a fixed order, so later passes sit on top of earlier
        /// ones: the disabled trail, the body, the red overlay and active trail, the shadowmetal
        /// overlay, the Savant line flourish, the aura, and the ride prompt. The enemy must not be
        /// drawn inside an open SpriteBatch, because each pass calls Begin and End itself.
        /// </summary>
        public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
        {
            // enemyEffectS is shared, and the shadowmetal case below writes 150 into its
            // "coloradd", so the old value is saved here and written back on the last line.
            float oldcoloradd = enemyEffectS.Parameters["coloradd"].GetValueSingle();
            Effect effect = VirsEffect;
            if (shadowmetal)
            {
                effect = enemyEffectS;
                enemyEffectS.Parameters["coloradd"].SetValue(150);
            }
            // The Shadow background check comes after the shadowmetal check, so on a Shadow
            // background enemyEffect wins even for shadowmetal.
            if (bg.backgroundType == BackgroundType.Shadow)
            {
                effect = enemyEffect;
            }
            // Only versions above 0 get the body, trail and overlay passes in this block; version
            // 0 draws nothing here.
            if (version > 0)
            {
                if (disabledanimation == 1)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    if (bg.backgroundType != BackgroundType.Shadow)
                    {
                        VirsEffect.Begin();
                        VirsEffect.CurrentTechnique.Passes[0].Begin();
                    }
                    else
                    {
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                    }
                    float trailcopies = 3;
                    // trailphase cycles from 0 to 1 every 20 frames, so each ghost copy starts a
                    // little further along and the trail appears to drift.
                    double trailphase = (((double)frame) / 20) % 1;
                    // With trailcopies = 3 the copies are spaced a third apart, starting at
                    // trailphase / 3; the loop only runs when disabledanimation is 1, so shade
                    // covers [0, 1) and gives three copies.
                    for (double shade = trailphase / trailcopies; shade < disabledanimation; shade += 1 / trailcopies)
                    {
                        DrawVirs(spriteBatch, texture, shottexture, position, 1, spawnframe, (float)shade, new Microsoft.Xna.Framework.Graphics.Color((float)((1 - shade) / 2 * Math.Min(shade * 8, 1)), 0, 0, GetDefaultAlpha()));
                    }
                    if (bg.backgroundType != BackgroundType.Shadow)
                    {
                        VirsEffect.CurrentTechnique.Passes[0].End();
                        VirsEffect.End();
                    }
                    else
                    {
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                    }
                    spriteBatch.End();
                }
                if (disabledanimation != 1 && !shadowmetal)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    device.RenderState.BlendFunction = BlendFunction.Min;
                }
                else
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                }

                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();
                DrawVirs(spriteBatch, texture, shottexture, position, 1, spawnframe, 0, new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, GetDefaultAlpha()));
                effect.CurrentTechnique.Passes[0].End();
                effect.End();

                spriteBatch.End();
                // Resets the blend function to Add, which the additive and alpha-blended passes
                // after this expect.
                device.RenderState.BlendFunction = BlendFunction.Add;
                if (bg.backgroundType != BackgroundType.Shadow)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    VirsEffect.Begin();
                    VirsEffect.CurrentTechnique.Passes[0].Begin();
                    // The solid red copy is left out only when disabledanimation is exactly 1,
                    // when the disabled trail above has already been drawn.
                    if (disabledanimation != 1)
                    {
                        DrawVirs(spriteBatch, texture, shottexture, position, 1, spawnframe, 0, new Microsoft.Xna.Framework.Graphics.Color(1f, 0, 0, GetDefaultAlpha()));
                    }
                    // The number of trail copies drops with the graphics mode: 10 normally, 8 in
                    // Simple and 3 in Ugly.
                    float trailcopies = 10;
                    if (GetGraphicMode() == GraphicMode.Simple)
                    {
                        trailcopies = 8;
                    }
                    if (GetGraphicMode() == GraphicMode.Ugly)
                    {
                        trailcopies = 3;
                    }
                    double trailphase = (((double)frame) / 20) % 1;
                    // The active trail shortens as disabledanimation rises. For example, with
                    // disabledanimation 0.5, 10 copies and phase 0, shade runs 0, 0.1, up to 0.4,
                    // which is 5 copies. The red level (1 - shade) / 2 * min(shade * 8, 1) is 0 at
                    // shade 0, about 0.44 at shade 0.125 and 0.25 at shade 0.5, so the copy
                    // nearest the body fades in instead of doubling it.
                    for (double shade = trailphase / trailcopies; shade < 1 - disabledanimation; shade += 1 / trailcopies)
                    {
                        DrawVirs(spriteBatch, texture, shottexture, position, 1, spawnframe, (float)shade, new Microsoft.Xna.Framework.Graphics.Color((float)((1 - shade) / 2 * Math.Min(shade * 8, 1)), 0, 0, GetDefaultAlpha()));
                    }
                    VirsEffect.CurrentTechnique.Passes[0].End();
                    VirsEffect.End();
                    spriteBatch.End();
                }
            }
            // A shadowmetal Virs that is being disabled gets one more additive pass, with a black
            // tint whose alpha scales as 0.3 * disabledanimation.
            if (shadowmetal && disabledanimation > 0 && version > 0)
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                DrawVirs(spriteBatch, texture, shottexture, position, 1, spawnframe, 0, new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 0.3f * disabledanimation));
                spriteBatch.End();
            }

            //enteringanimation
            float entertime = enteringanimation * 3 - 1;
            // entertime ramps enteringanimation into 0..1 after the clamp below. Normally it
            // starts at 1/3 and is full at 2/3. With a Savant player it starts at 0.6 and is full
            // at 0.8, so the aura waits for the line flourish. For example, enteringanimation 0.5
            // gives 0.5 normally but 0 for Savant.
            if (player is Savant)
            {
                entertime = enteringanimation * 5 - 3;
            }
            entertime = MathHelper.Clamp(entertime, 0, 1);
            if (enteringanimation > 0 && player is Savant)
            {
                // The seed stays the same for 23 frames at a time, so the speckle pattern and line
                // widths hold still for that window and then jump. The draws discarded below move
                // the sequence on before use.
                Random specklerandom = new Random(((int)frame / 23) * 31);
                specklerandom.Next(0, 65536);
                specklerandom.Next(0, specklerandom.Next(0, 65535) + 1);
                specklerandom.Next(0, specklerandom.Next(0, 65535) + 1);

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                for (int i = 0; i < 4; i++)
                {
                    float widthtime = enteringanimation * 10 - i;
                    widthtime = MathHelper.Clamp(widthtime * 1.5f, 0, 1);
                    // The alpha is the same for all four lines: 1 until enteringanimation reaches
                    // 1/3, then down to 0 at 2/3.
                    float alpha = MathHelper.Clamp(3 - enteringanimation * 3 - 1, 0, 1);
                    Vector2 startpoint = new Vector2(0, 0);
                    if (i == 0)
                    {
                        startpoint = new Vector2(30, -90);
                    }
                    if (i == 3)
                    {
                        startpoint = new Vector2(-20, -90);
                    }
                    if (i == 2)
                    {
                        startpoint = new Vector2(50, -130);
                    }
                    if (i == 1)
                    {
                        startpoint = new Vector2(-20, -110);
                    }
                    Vector2 endpoint = startpoint;
                    // Moves the endpoint one unit toward X = 0 and one unit down per step, until
                    // |X| is at most 1. This gives a 45 degree diagonal, so (30, -90) ends at (0,
                    // -60).
                    while (Math.Abs(endpoint.X) > 1)
                    {
                        endpoint += new Vector2(-Math.Sign(endpoint.X), 1);
                    }
                    endpoint = Vector2.Lerp(endpoint, startpoint, 1 - widthtime);
                    if (widthtime > 0)
                    {
                        DrawLine(spriteBatch, startpoint + position, endpoint + position, new Color(1, 0, 1, alpha), new Color(1, 1, 1, alpha));
                    }
                    // Random.Next with an exclusive upper bound gives 40 to brickheight - 1.
                    // brickheight must be at least 40, or Next throws.
                    int width = specklerandom.Next(40, brickheight);
                    if (i == 3)
                    {
                        width += 30;
                    }
                    width = (int)(width * widthtime);
                    if (widthtime > 0)
                    {
                        DrawLine(spriteBatch, startpoint + position, startpoint + position + new Vector2(width * Math.Sign(startpoint.X), 0), new Microsoft.Xna.Framework.Graphics.Color(1, 0, 1, alpha), new Microsoft.Xna.Framework.Graphics.Color(1, 1, 1, alpha));
                    }
                    // Speckles are laid every 2 pixels along the bar, with 3 rows each. Each cell
                    // is drawn with a 50% chance as a white pixel and a magenta pixel 2 to its
                    // right.
                    for (int specklex = 0; specklex < width - 3; specklex += 2)
                    {
                        int x = (int)(startpoint.X + specklex + position.X);
                        int y = (int)(startpoint.Y + position.Y) - 9;
                        // For lines that start left of centre, the bar extends leftward, so the
                        // speckle run is shifted back by width - 2 to stay under it.
                        if (Math.Sign(startpoint.X) < 0)
                        {
                            x -= width - 2;
                        }
                        for (int specklerow = 0; specklerow < 3; specklerow++)
                        {
                            if (specklerandom.Next(0, 2) == 0)
                            {
                                spriteBatch.Draw(whitepixel, new Rectangle(x + 2, y + specklerow * 2, 2, 3), new Microsoft.Xna.Framework.Graphics.Color(1, 0, 1, alpha));
                                spriteBatch.Draw(whitepixel, new Rectangle(x, y + specklerow * 2, 2, 3), new Microsoft.Xna.Framework.Graphics.Color(1, 1, 1, alpha));
                            }
                        }
                    }
                }
                spriteBatch.End();
            }

            //aura
            if (entertime > 0 && !IsControlled())
            {
                Color color;
                // The vertical offset bobs between 25 and 30 as walktimer advances, and jumptimer
                // shifts the aura by 20 units per unit.
                Vector2 texturepoint = new Vector2(5, 30 - Math.Abs(TriangleWaveSin((walktimer / 10) + (float)Math.PI)) * 5);
                Vector2 screenpos = texturepoint + new Vector2(-9, -73 + 20 * jumptimer);
                Effect circle = null;
                // circle is set only for shadowmetal and is used only by the version 0 pass below.
                if (shadowmetal)
                {
                    circle = invincEffectEnemy;
                }
                if (version > 0)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    VirsEffect.Begin();
                    VirsEffect.CurrentTechnique.Passes[0].Begin();
                    color = new Microsoft.Xna.Framework.Graphics.Color(entertime, 1, 1, 1);
                }
                else
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    color = new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, entertime);
                }
                // Draws the same sprite twice so its intensity adds up. The scale goes from (0, 8)
                // at spawnframe 0 to (1, 1) at spawnframe 20, so the aura opens from a tall
                // sliver.
                for (int b = 0; b < 2; b++)
                {
                    DrawBasic(spriteBatch, texture[29], TruncVector(position) + screenpos, new Rectangle(680, 204, 340, 204), 0, new Vector2(spawnframe / 20f, 8 - (spawnframe / 20f) * 7), color);
                }
                if (version > 0)
                {
                    VirsEffect.CurrentTechnique.Passes[0].End();
                    VirsEffect.End();
                }
                spriteBatch.End();

                if (version > 0)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    VirsEffect.Begin();
                    VirsEffect.CurrentTechnique.Passes[0].Begin();
                }
                else
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    if (circle != null)
                    {
                        circle.Begin();
                        circle.CurrentTechnique.Passes[0].Begin();
                    }
                    color = new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, enteringanimation * 2 - 1);
                }
                if (version > 0)
                {
                    // For versions above 0, 14 copies spaced 1/14 apart drift with frame / 20.
                    // Each orbits 30 units out along AngleToVector(frame / 55), grows by up to a
                    // quarter as j rises, and has a red channel of (2 * enteringanimation - 1) *
                    // (1 - j), so outer copies fade.
                    for (double j = (((float)(frame) / 20) % 1) / 14; j < 1; j += 1f / 14)
                    {
                        color = new Microsoft.Xna.Framework.Graphics.Color(((float)enteringanimation * 2 - 1) * (1 - (float)j), 1, 1, 1);
                        Vector2 backpoint = AngleToVector((float)frame / 55 - (float)j + (float)j) * new Vector2(30, 30);
                        DrawBasicOffset(spriteBatch, texture[29], TruncVector(position) + screenpos + backpoint, new Rectangle(680, 204, 340, 204), 0, new Vector2(spawnframe / 20f, 8 - (spawnframe / 20f) * 7) * (1 + (float)j / 4), color, SpriteEffects.None, backpoint);
                    }
                }
                else
                {
                    // Version 0 draws a single copy whose alpha is enteringanimation * 2 - 1,
                    // under the circle effect when it is set.
                    DrawBasic(spriteBatch, texture[29], TruncVector(position) + screenpos, new Rectangle(680, 204, 340, 204), 0, new Vector2(spawnframe / 20f, 8 - (spawnframe / 20f) * 7), color);
                }
                if (version > 0)
                {
                    VirsEffect.CurrentTechnique.Passes[0].End();
                    VirsEffect.End();
                }
                else if (circle != null)
                {
                    circle.CurrentTechnique.Passes[0].End();
                    circle.End();
                }
                spriteBatch.End();
            }


            if (ridable && !IsControlled() && canenter)
            {
                float ridanimation = 1;
                // The prompt shows only while enteringanimation is negative, outside Mission edit
                // mode, and while the player neither controls an enemy nor has a follower.
                if (enteringanimation < 0)
                {
                    if (gamemode != GameMode.Mission || !editmode)
                    {
                        if (player.enemycontrolling == null && following == null)
                        {
                            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                            enemyEffect.Begin();
                            enemyEffect.CurrentTechnique.Passes[0].Begin();

                            // moreblink is true only in the first 8 frames of every 50 and then on
                            // alternate pairs of frames, which switches the prompt to its other
                            // sprite row.
                            bool moreblink = frame % 50 < 8 && frame % 4 < 2;
                            // scaleplus stays at 1 except near the zeros of the triangle wave,
                            // where it briefly shrinks. This gives a periodic flip-like squash.
                            float scaleplus = (float)Math.Abs(TriangleWaveCos((float)frame / 30) * 8);
                            scaleplus = MathHelper.Min(scaleplus, 1);

                            if (player is Boki)
                            {
                                DrawBasic(spriteBatch, particlegraphics, TruncVector(position) + new Vector2(0, -140 - 0 + (frame / 20) % 2 * 2 * ridanimation) + SpawnPos(3), new Rectangle(950, moreblink ? 128 : 64, 74, 64), 0, new Vector2(1 * scaleplus, 1) * SpawnVector(3), Microsoft.Xna.Framework.Graphics.Color.White);
                            }
                            else
                            {
                                // The side prompt and arrow appear on the side facing the player:
                                // dir is -1 when the player is to the left.
                                int dir = 1;
                                if (player.position.X < position.X)
                                {
                                    dir = -1;
                                }
                                Vector2 posadd = new Vector2(0, 60);
                                DrawBasic(spriteBatch, particlegraphics, TruncVector(position) + new Vector2(dir * (80 + 2 * ((frame / 20) % 2)), -65) + posadd, new Rectangle(946, 265 + (moreblink ? 50 : 0), 77, 40), 0, new Vector2(1f, scaleplus), Microsoft.Xna.Framework.Graphics.Color.White);
                                Vector2 arrowaddpoint = new Vector2(dir * (80 + 2 * ((frame / 20) % 2)), -35);
                                if (dir > 0)
                                {
                                    arrowaddpoint.X -= 10;
                                }
                                // The arrow is rotated a quarter turn and flipped vertically when
                                // facing left. Its X is pulled back 10 units when facing right.
                                DrawBasic(spriteBatch, particlegraphics, TruncVector(position) + arrowaddpoint + posadd, new Rectangle(950, 64 + (moreblink ? 64 : 0) + 34, 74, 30), (float)(Math.PI / 2), new Vector2(1 * (scaleplus), 1)
                                    , Microsoft.Xna.Framework.Graphics.Color.White, dir > 0 ? SpriteEffects.None : SpriteEffects.FlipVertically);
                            }
                            enemyEffect.CurrentTechnique.Passes[0].End();
                            enemyEffect.End();
                            spriteBatch.End();
                        }
                    }
                }
            }
            // Restores the coloradd value saved at the start, so later users of enemyEffectS are
            // not left with 150.
            enemyEffectS.Parameters["coloradd"].SetValue(oldcoloradd);
        }
        private void Brick()
        {
            // Creates brickheight debris particles. rand.Next(brickheight, 120) also requires
            // brickheight to be at most 120.
            for (int i = 0; i < brickheight; i++)
            {
                Vector2 burstcenter = position + new Vector2(0, -60);
                // The offset has a random direction and a length up to 70. Its Y is forced
                // non-positive so debris starts at or above the burst centre. Initial velocity is
                // 5% of the offset, so pieces fly outward from the centre.
                Vector2 debrisoffset = AngleToVector(RandAngle()) * (float)rand.NextDouble() * 70;
                debrisoffset.Y = -Math.Abs(debrisoffset.Y);
                Particle particle = new Particle(burstcenter + debrisoffset, debrisoffset * 0.05f, 2,
                    1, 1, Microsoft.Xna.Framework.Graphics.Color.White,
                    Microsoft.Xna.Framework.Graphics.Color.TransparentWhite,
                    RandUnit() * 18, rand.Next(brickheight, 120),
                    4);
                particle.acceleration = new Vector2(0, (float)rand.NextDouble() * 0.1f);
                // Picks one of three 32-pixel columns starting at X 800. Versions above 0 shift by
                // 96 (3 * 32) to the next set of three.
                particle.rect = new Rectangle(800 + rand.Next(0, 3) * 32, 231, rand.Next(10, 32), 24);
                if (version > 0)
                {
                    particle.rect.X += 96;
                }
            }

            ShakeScreen(20, 10);
            Sound.Play("explode2", 1, 0, true, position);
            Sound.Play("explode", 1, 0, true, position);
        }

        /// <summary>
        /// The array index is the option number that SetOptionNum receives.
        /// </summary>
        public override string[] GetOptionStrings()
        {
            return new string[]
            {
                "Facing left, aggressive", "Facing right, aggressive",
                "Facing left, passive", "Facing right, passive", "Dead" 
            };
        }
        /// <summary>
        /// num % 2 picks the facing (even means left) and num / 2 picks the group (0 aggressive, 1
        /// passive, 2 dead). For example, num 3 means facing right and passive. A horizontally
        /// flipped level inverts the facing.
        /// </summary>
        public override void SetOptionNum(int num)
        {
            if (num % 2 == 0)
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
            if (num / 2 == 0)
            {
                aggressive = true;
            }
            if (num / 2 == 1)
            {
                aggressive = false;
                // A passive Virs starts fully spawned and in the disabled state, so it draws as
                // the disabled trail.
                spawnpercent = 1;
                walktimer = 41;
                disabledanimation = 1;
            }
            if (num / 2 == 2)
            {
                // Runs Death with the death effect and item drops suppressed, then restores
                // nodeatheffect. The enemy is left as a non-target, ridable body that is not
                // counted in the enemy tally.
                nodeatheffect = true;
                donotspawnitems = true;
                Death();
                nodeatheffect = false;
                isTarget = false;
                ridable = true;
                animation = -2;
                spawning = true;
                noaddtoenemycounter = true;
            }
            walkdirection = direction;
            base.SetOptionNum(num);
        }
        public override string[] GetUpgradeStrings()
        {
            return new string[]
            {
                "Eclipse", "Normal" 
            };
        }
        /// <summary>
        /// Maps the upgrade index to a version: 0 ("Eclipse") gives 2 and 1 ("Normal") gives 0. Any
        /// other index throws IndexOutOfRangeException.
        /// </summary>
        public override int GetUpgradeVersionHard(int version, int upgradenum)
        {
            int[] upgradearray = new int[]
            {
                2, 0 
            };
            return upgradearray[upgradenum];
        }
    }
    /////////////VIRSSHOT CLASS//////////////
    /////////////////////////////////////////////////////////////////////
    public class VirsShot : EnemyShot
    {
        Color color;
        public float knockback = 1;
        int frame = 0;
        /// <summary>
        /// enemydamage is the damage dealt to enemies once the shot is player-controlled. damage is
        /// what it deals to the player.
        /// </summary>
        int enemydamage = 0;
        int damage = 0;
        /// <summary>
        /// Set once the terrain check has failed at least once. After that, the next passing check
        /// deletes the shot.
        /// </summary>
        public bool outsideland = false;
        public VirsShot(Vector2 Position, Vector2 Speed, Color Shotcolor, int Damage, int reflecteddamage, Enemy Owner)
        {
            position = Position;
            speed = Speed;
            color = Shotcolor;
            owner = Owner;
            damage = Damage;
            wraparound = false;
            enemydamage = reflecteddamage;

            // The three fire bursts below move along the shot's travel direction at speed 2, plus
            // a random jitter.
            float ang = AngleTo(speed, Vector2.Zero);
            for (int i = 0; i < 3; i++)
            {
                new ParticleFireExplosion(position,
                AngleToVector(ang) * 2 + AngleToVector(RandAngle()) * RandUnit(),
                rand.Next(10, 30), 1, 0, Microsoft.Xna.Framework.Graphics.Color.Black, Shotcolor, Microsoft.Xna.Framework.Graphics.Color.White, false);
            }
            new ParticleFireExplosion(position, Vector2.Zero, 10, 2, 0, Microsoft.Xna.Framework.Graphics.Color.Black, Shotcolor, Microsoft.Xna.Framework.Graphics.Color.White, false);
            Init();
        }
        public override void Init()
        {
            base.Init();
        }
        public override void Update()
        {
            frame++;
            base.Update();
            bool impact = false;
            // A player-controlled shot hits enemies and freezes the game for 2 frames on a hit.
            // Otherwise it only counts as hitting the player when CollisionRadiusPlayer returns
            // more than 1.
            if (isPlayerControlled)
            {
                collisioninfo.Add("virs:1");
                if (CollisionRadiusEnemy(position, 10, enemydamage, shotid, shottypes, false, knockback, Vector2.Zero, owner) != 0)
                {
                    delete = true;
                    FreezeForFrames(2);
                    impact = true;
                }
            }
            else
            {
                if (CollisionRadiusPlayer(position, 10, damage, owner) > 1)
                {
                    delete = true;
                    impact = true;
                }
            }
            // A shot that starts where the check passes is kept until it first fails, and it is
            // deleted when the check passes again.
            if (TerrainCheckCamera(position))
            {
                if (outsideland)
                {
                    delete = true;
                }
            }
            else
            {
                outsideland = true;
            }

            // Deletion effects run in the same Update that set delete. A player-controlled shot
            // also deals a 25-radius splash of 4 to enemies.
            if (delete)
            {
                if (isPlayerControlled)
                {
                    CollisionRadiusEnemy(position, 25, 4, shotid, shottypes, false, knockback, Vector2.Zero, owner);
                }
                for (int i = 0; i < 10; i++)
                {
                    Vector2 burstspeed = AngleToVector(RandAngle()) * RandUnit() * 7;
                    int time = rand.Next(5, 15);
                    new Particle(position, burstspeed, 13, 1, 0, color, color, 0, time, 4);
                    new Particle(position, burstspeed, 13, 0.7f, 0, Microsoft.Xna.Framework.Graphics.Color.Black, Microsoft.Xna.Framework.Graphics.Color.Black, 0, time, 4);
                    // Impact flashes and the second explosion sound are added only for real hits,
                    // not for terrain deletion.
                    if (impact)
                    {
                        new Particle(position, Vector2.Zero, 13, 4, 0, Microsoft.Xna.Framework.Graphics.Color.White, color, 0, rand.Next(5, 10), new Vector2(1, 0.03f), new Vector2(1, 0), RandAngle());
                    }
                }

                for (int i = 0; i < 3; i++)
                {
                    Vector2 ringscale = new Vector2(1, (float)rand.NextDouble() * 0.3f + 0.3f);
                    new Particle(position, Vector2.Zero, 3, 0, 2, color, new Microsoft.Xna.Framework.Graphics.Color(color, 0), 0, rand.Next(10, 20), ringscale, ringscale, RandAngle());
                }
                Sound.Play("explode", 0.5f, RandUnit() * 0.2f, true, position);
                if (impact)
                    Sound.Play("explode2", 0.8f, RandUnit() * 0.2f, true, position);
                // Every deletion carves a circle of radius 20 out of the terrain, whatever the
                // cause.
                DestroyTerrainCircle(position, 20, 4, 4);
            }
        }
        public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
        {

        }
        public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
        {
            // sin(frame) / 2 jumps within -0.5..0.5 each frame, so the two copies scaled 1 ±
            // scaletime flicker between half and one and a half size. The origin (15, 15) centres
            // the 30x30 frame.
            float scaletime = (float)Math.Sin(frame) / 2;
            Color actcolor = color;
            if (bg.backgroundType == BackgroundType.Shadow)
            {
                actcolor = Microsoft.Xna.Framework.Graphics.Color.White;
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
            }
            else
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
            }

            spriteBatch.Draw(shottexture, position,
            new Rectangle(289, 1, 30, 30), actcolor, 0, Vector2.One * 15, 1 + scaletime, SpriteEffects.None, 0);
            spriteBatch.Draw(shottexture, position,
            new Rectangle(289, 1, 30, 30), actcolor, 0, Vector2.One * 15, 1 - scaletime, SpriteEffects.None, 0);
            spriteBatch.End();
            device.RenderState.BlendFunction = BlendFunction.Add;

            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
            spriteBatch.Draw(shottexture, position, new Rectangle(257, 1, 30, 30), Microsoft.Xna.Framework.Graphics.Color.Black,
                0, Vector2.One * 15, 0.5f, SpriteEffects.None, 0);
            spriteBatch.End();

        }
        public override void DrawTrail(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 positionadd)
        {
            // The trail sits one speed step behind the shot, tinted a random blend between its
            // colour and white on each call.
            spriteBatch.Draw(shottexture, position - speed + positionadd,
                new Rectangle(257, 1, 30, 30), Microsoft.Xna.Framework.Graphics.Color.Lerp(color, Microsoft.Xna.Framework.Graphics.Color.White, (float)rand.NextDouble()), 0, Vector2.One * 15, 0.3f , SpriteEffects.None, 0);
        }
        public override void Reflect(int[] newshottype, Vector2 reflectpoint)
        {
            // Clears the owner before the base reflection runs, so the reflected shot no longer
            // references the firing enemy.
            owner = null;
            base.Reflect(newshottype, reflectpoint);
        }
    }
    /////////////VIRSSUPERSHOT CLASS//////////////
    /////////////////////////////////////////////////////////////////////
    public partial class VirsSuperShot : EnemyShot
    {
        List<LightBeam> beams;
        public float glowsound = 1;
        private float totalsize;
        private float deletepercent = 1;
        public int frame = 0;
        public int maxrange = 600;
        public float size = 1;
        public float timemult = 1;
        public bool deletewhenoffscreen = false;
        public int positionadd = 0;
        public int randomframeadd = 0;
        float maxspeed = 0;
        public int playerdamage = 20;
        int polarity = 0;

        public VirsSuperShot(Vector2 Position, Vector2 Speed, Enemy Owner, int polarity)
        {

            this.polarity = polarity;
            // The polarity is stored both as itself and as the starting positionadd.
            positionadd = polarity;
            owner = Owner;
            position = Position;
            speed = Speed;
            // maxspeed records the length of the initial speed vector. randomframeadd is drawn
            // from 0 to 39.
            maxspeed = Distance(Vector2.Zero, speed);
            beams = new List<LightBeam>();
            randomframeadd = rand.Next(0, 40);
        Init();
        }

        public override void Init()
        {
            base.Init();
        }
    }
}
}
