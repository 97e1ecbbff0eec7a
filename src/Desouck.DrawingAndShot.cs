/*
 * Renders a floating enemy and runs the electric orb it fires. Desouck's tube, glow, cracks and
 * neck are drawn in three sprite-batch passes. Move picks a drift for each moving part and turns
 * it back toward the home point once the enemy strays past radius. HasCrack turns lost hitpoints
 * into up to four crack overlays. DesouckShot orbits its owner while being released, then flies
 * straight, bounces off terrain using a normal built from nearby solid pixels, and fades when its
 * timer ends or it hits a player. Vopila holds leg, rotation, attack and collision state.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Game
    {

        public partial class Desouck : Enemy
        {
            // Home point and how far it may wander from it (option 0: 50, stationary: 0).
            Vector2 centerpos;
            int radius = 50;
            // Drift of each moving part, set by Move, and how far each has gone along it.
            Vector2[] movetarget = new Vector2[2];
            float[] movepercent = new float[2];
            /// <summary>
            /// Added to the neck offset, and through it to the body offset, so the tube, glow,
            /// cracks and neck all shake together.
            /// </summary>
            Vector2 shakeoffset;
            /// <summary>
            /// In version 2 this scales the glow: powersize = crackslastframe * 0.3 + 0.5, so 2
            /// gives 1.1.
            /// </summary>
            int crackslastframe;
            /// <summary>
            /// Picks the neck/body sprite cell in DrawDesouck, and is reset to 0 when drawing
            /// without a camera.
            /// </summary>
            float animframe;

            /// <summary>
            /// Draws in three batches: an additive tube through tubeEffect, an additive glow, then
            /// alpha-blended cracks and neck through one enemy effect. A null cameramatrix means a
            /// preview drawing: full spawn width, white, no scroll, no glow and animation frame 0.
            /// </summary>
            void DrawDesouck(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Matrix? cameramatrix)
            {
                // damagecolor lowers alpha; 0 leaves the sprite fully opaque, 255 makes it fully
                // transparent.
                Color c = new Color(255, 255, 255, (byte)(255 - damagecolor));
                // Used as a horizontal scale, so parts widen as spawnframe rises; at spawnframe 10
                // they are drawn at half width. No clamp is applied here.
                float spawn = spawnframe / 20f;
                if (cameramatrix == null)
                {
                    spawn = 1f; c = Color.White;
                }
                // The neck sits 16 px above position and the body 20 px below the neck, which puts
                // the body 4 px below position.
                Vector2 neckoffset = new Vector2(0, -16) + shakeoffset;
                Vector2 bodyoffset = new Vector2(0, 20) + neckoffset;

                // The tube tint is picked with shadowmetal first, then version 2, then version 1,
                // with red for every other version.
                if (shadowmetal)
                    tubeEffect.Parameters["colorswap"].SetValue(new Vector3(0.5f, 1, 0.5f));
                else if (version == 2)
                    tubeEffect.Parameters["colorswap"].SetValue(new Vector3(0, 0, 1));
                else if (version == 1)
                    tubeEffect.Parameters["colorswap"].SetValue(new Vector3(0, 1, 0));
                else
                    tubeEffect.Parameters["colorswap"].SetValue(new Vector3(1, 0, 0));
                tubeEffect.Parameters["yoffset"].SetValue(1);
                // Only world drawing scrolls the tube by frame; the preview gets a fixed scroll of
                // 0.
                if (cameramatrix != null)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix.Value);
                    tubeEffect.Parameters["scroll"].SetValue(frame);
                }
                else
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                    tubeEffect.Parameters["scroll"].SetValue(0);
                }
                tubeEffect.Begin();
                tubeEffect.CurrentTechnique.Passes[0].Begin();
                // The 256x256 tube texture is scaled to 38 px wide times spawn and 80 px tall
                // (0.3125 * 256), both times size.
                DrawBasic(spriteBatch, texture[19], position + bodyoffset, new Rectangle(0, 0, 256, 256), 0, new Vector2(spawn * 38f / 256, 0.3125f) * size, c);
                tubeEffect.CurrentTechnique.Passes[0].End();
                tubeEffect.End();

                spriteBatch.End();

                // Clears sampler slot 1 after the tube pass so the texture left there is not
                // carried into the following batches.
                device.Textures[1] = null;
                if (cameramatrix != null)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix.Value);
                    float colchange;
                    // sin(frame / 10) is mapped into 0..1 to cycle one channel, and alpha is 0.3 *
                    // spawn. Version 2 slides from red-green toward green-blue.
                    if (version == 2)
                    {
                    colchange = (float)(Math.Sin(frame / 10) * 0.5f + 0.5f);
                    c = new Color(1 - colchange, 1, colchange, 0.3f * spawn);
                    }
                    else if (version == 1)
                        c = new Color(1, (float)(Math.Sin(frame / 10) * 0.5f + 0.5f), 0, 0.3f * spawn);
                    else
                        c = new Color(0, 1, (float)(Math.Sin(frame / 10) * 0.5f + 0.5f), 0.3f * spawn);
                    float powersize = 1;
                    if (version == 1)
                        powersize = 1.4f;
                    if (version == 2)
                    {
                        // Example: crackslastframe 3 gives 3 * 0.3 + 0.5 = 1.4, the same size as
                        // version 1.
                        powersize = crackslastframe * 0.3f + 0.5f;
                        // Lerping toward black by sin(frame * 2) mapped to 0..1 makes the version
                        // 2 glow flicker fast.
                        c = Color.Lerp(c, Color.Black, (float)(Math.Sin(frame * 2) * 0.5f + 0.5f));
                    }
                    // The glow is snapped to whole pixels. Its 0.7 x 1.5 base is scaled by
                    // powersize and by 1 + 0.1 * size * sin(frame / 13), so at size 1 it swings
                    // between 0.9 and 1.1 times.
                    DrawBasic(spriteBatch, shottexture, RoundVector(position + bodyoffset), new Rectangle(385, 1, 126, 126), 0, new Vector2(0.7f, 1.5f) * powersize * (1 + (float)Math.Sin(frame / 13f) * 0.1f * size), c);
                    spriteBatch.End();
                }
                else
                    animframe = 0;
                // Cells come 10 per row, each 96 px wide, in rows 192 px tall starting at y 640.
                // Example: animframe 23 gives column 3 (x 288) and row 2 (y 384 + 640 = 1024). The
                // source rectangle then starts at (289, 1025), inset by 1 px.
                int drawframe = (int)animframe % 10;
                int drawlevel = (int)animframe / 10;
                drawframe *= 96;
                drawlevel *= 192;
                drawlevel += 640;

                if (cameramatrix != null)
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix.Value);
                else
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                // The effect chosen here is checked in the order shadowmetal, isDayelo, huechange,
                // version 3, default. The closing block after the neck draw repeats this order so
                // the same effect and pass are ended.
                if (shadowmetal)
                {
                    invincEffectEnemy.Begin();
                    invincEffectEnemy.CurrentTechnique.Passes[0].Begin();
                }
                else if (isDayelo == false)
                {
                    if (huechange)
                    {
                        enemyEffectH.Begin();
                        enemyEffectH.CurrentTechnique.Passes[0].Begin();
                    }
                    else if (version == 3)
                    {
                        enemyEffectS.Begin();
                        enemyEffectS.CurrentTechnique.Passes[0].Begin();
                    }
                    else
                    {
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                    }
                }
                else
                {
                    enemyEffectD.Begin();
                    enemyEffectD.CurrentTechnique.Passes[0].Begin();
                }

                // Four crack overlays, i = 0..3, come from columns 6 to 9 of the sheet row at y
                // 512. Each is drawn only while HasCrack(i) is true.
                for (int i = 0; i < 4; i++)
                {
                    Color c3 = Color.White;
                    if (version == 2 && !shadowmetal)
                    {
                        // For version 2 the crack colour shifts with sin(frame / 3). It is then
                        // lerped toward a half-alpha grey at the faster sin(frame * 2) rate.
                        float colchange1 = (float)(Math.Sin(frame / 3f) * 0.5f + 0.5f);
                        c3 = new Color(colchange1 * 2, 1, 1 - colchange1 * 2, 0f);
                        c3 = Color.Lerp(c3, new Color(colchange1, colchange1, colchange1, 0.5f), (float)(Math.Sin(frame * 2f) * 0.5f + 0.5f));
                    }
                    // Version 2 draws each crack twice, the second copy flipped on both axes.
                    // Every other version draws it once.
                    if (HasCrack(i))
                        for (int j = 0; j < (version == 2 ? 2 : 1); j++)
                        {
                            SpriteEffects eff = SpriteEffects.None;
                            if (j > 0)
                                eff = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                            // The black copy is drawn first, 2 px right and 2 px lower than the
                            // coloured one (22 against 20), so it shows as a shadow under it.
                            if (version == 2)
                                DrawBasic(spriteBatch, texture[15], RoundVector(position + neckoffset + new Vector2(2 * size, 22 * size)), new Rectangle((6 + i) * 96 + 1, 512, 94, 100), 0, new Vector2(spawn, 1.3f) * size, Color.Black, eff);
                            DrawBasic(spriteBatch, texture[15], RoundVector(position + neckoffset + new Vector2(0, 20 * size)), new Rectangle((6 + i) * 96 + 1, 512, 94, 100), 0, new Vector2(spawn, 1.3f) * size, c3, eff);
                        }
                }
                if (version == 2 && !shadowmetal)
                {
                    float colchange1;
                    // Edit mode uses totalframes as the clock instead of frame. Both paths lerp
                    // from transparent black by the default colour's alpha, so the neck fades with
                    // the rest of the enemy.
                    if (!editmode)
                    {
                        colchange1 = (float)(Math.Sin(frame / 10) * 0.5f + 0.5f);
                        c = Color.Lerp(Color.TransparentBlack, new Color(1 - colchange1, 1, colchange1, 1 - (float)(Math.Sin(frame / 1f) / 2f + 0.5f) * 0.8f), GetDefaultColor().A / 255f);
                    }
                    else
                    {
                        colchange1 = (float)(Math.Sin(totalframes / 10) * 0.5f + 0.5f);
                        c = Color.Lerp(Color.TransparentBlack, new Color(1 - colchange1, 1, colchange1, 1 - (float)(Math.Sin(totalframes / 1f) / 2f + 0.5f) * 0.8f), GetDefaultColor().A / 255f);
                    }
                }
                else if (version == 1)
                    c = new Color(1, 0, 1, GetColorChangeAlpha());
                else
                    c = new Color(0, 1, 0, GetColorChangeAlpha());

                // The neck/body cell comes from animframe and is 94x190 inside its 96x192 slot.
                // Its width is scaled by spawn like the other parts.
                DrawBasic(spriteBatch, texture[15], position + neckoffset, new Rectangle(drawframe + 1, drawlevel + 1, 94, 190), 0, new Vector2(spawn, 1) * size, c);
                // This must end the same effect that was begun above, so both branch chains have
                // to stay in the same order.
                if (shadowmetal)
                {
                    invincEffectEnemy.CurrentTechnique.Passes[0].End();
                    invincEffectEnemy.End();
                }
                else if (isDayelo == false)
                {
                    if (huechange)
                    {
                        enemyEffectH.CurrentTechnique.Passes[0].End();
                        enemyEffectH.End();
                    }
                    else if (version == 3)
                    {
                        enemyEffectS.CurrentTechnique.Passes[0].End();
                        enemyEffectS.End();
                    }
                    else
                    {
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                    }
                }
                else
                {
                    enemyEffectD.CurrentTechnique.Passes[0].End();
                    enemyEffectD.End();
                }
                spriteBatch.End();
            }
            /// <summary>
            /// Index 0 (moves) and index 1 (stationary) match the radius choice in SetOptionNum.
            /// </summary>
            public override string[] GetOptionStrings()
            {
                return new[] { "Moves around", "Stationary" };
            }

            /// <summary>
            /// Any option other than 0 sets radius 0. Move then steers back toward home whenever
            /// the enemy is off that exact point.
            /// </summary>
            public override void SetOptionNum(int num)
            {
                if (num == 0)
                    radius = 50;
                else
                    radius = 0;
                base.SetOptionNum(num);
            }

            /// <summary>
            /// Versions 0 and 1 offer two upgrades; GetUpgradeVersionHard maps them to version 2
            /// and version 1.
            /// </summary>
            public override string[] GetUpgradeStrings()
            {
                if (version == 0)
                    return new[] { "Gamma (Explosive)", "Beta (Standard)" };
                if (version == 1)
                    return new[] { "Gamma (Explosive)", "Beta (Unchanged)" };
                return base.GetUpgradeStrings();
            }

            /// <summary>
            /// For versions below 2, upgrade 0 gives version 2 and upgrade 1 gives version 1, so
            /// "Beta (Unchanged)" keeps version 1. upgradenum must be 0 or 1 here, or the array
            /// index throws.
            /// </summary>
            public override int GetUpgradeVersionHard(int version, int upgradenum)
            {
                if (version < 2)
                    return new[] { 2, 1 }[upgradenum];
                return base.GetUpgradeVersionHard(version, upgradenum);
            }

            /// <summary>
            /// Picks a random whole-degree heading at speed 2 to 3. In Mission mode when not
            /// spawning, it heads home instead once outside radius. Near the water surface the
            /// vertical drift is forced away from the water. A negative reset leaves movepercent as
            /// it was.
            /// </summary>
            public void Move(int index, float reset)
            {
                float moveangle = MathHelper.ToRadians(rand.Next(0, 360));
                if (gamemode == GameMode.Mission && !spawning)
                {
                    // The home point is kept relative to the camera's X. Example: centerpos (100,
                    // 200) with camera 400 gives a target of (500, 200).
                    Vector2 targetpos = centerpos + new Vector2(camera, 0);
                    // Squared distances avoid a square root. The homing angle gets a small random
                    // jitter from RandUnit() * 0.1 so the return path is not a straight line.
                    if (DistanceSq(position, targetpos) > radius * radius)
                        moveangle = AngleTo(position, targetpos) + RandUnit() * 0.1f;
                }
                movetarget[index] = AngleToVector(moveangle) * ((float)rand.NextDouble() + 2);
                // When vertical looping is off, an enemy within 50 px of waterlevel gets its
                // vertical drift set to -1, or +1 when the water is flipped. This overrides the
                // random heading's Y.
                if (!loopvertically)
                {
                    if (position.Y > waterlevel - 50 && !IsWaterFlippedVertically())
                        movetarget[index].Y = -1;
                    if (position.Y < waterlevel + 50 && IsWaterFlippedVertically())
                        movetarget[index].Y = 1;
                }
                if (reset >= 0)
                    movepercent[index] = reset;
            }
            /// <summary>
            /// Crack i shows when the fraction of hitpoints lost is more than i / 4. Example: 60 of
            /// 100 left means 0.4 lost, so cracks 0 and 1 show. At full health none show. The 1f
            /// factors keep the division in floating point.
            /// </summary>
            public bool HasCrack(int i)
            {
                return 1f - 1f * hitpoints / hitpointmax > 1f * i / 4;
            }
        }


        /// <summary>
        /// An orb shot that its owner holds in orbit while releasing it. It then travels, bounces
        /// off terrain and fades. Ten lightning arcs circle its centre, and each arc's ends orbit
        /// at their own rates.
        /// </summary>
        public class DesouckShot : EnemyShot
        {
            float angle = 0;
            float waveoffset = 0;
            ParticleSp[] lightning;
            float[] particleangle1;
            float[] particleangle2;
            float[] particlemove1;
            float[] particlemove2;
            int numlightning = 10;
            /// <summary>
            /// Lifetime in updates; it counts down only after release, and type 1 shots get 220
            /// more.
            /// </summary>
            public int remainingtime = 450;
            /// <summary>
            /// Target size that size eases toward every update.
            /// </summary>
            public float totalsize = 1f;
            bool deleting = false;
            /// <summary>
            /// Fade progress from 0 to 1; delete is set when it reaches 1.
            /// </summary>
            float deletepercent = 0;
            int frame = 0;
            /// <summary>
            /// Cooldown that limits bounce sparks; Update lowers it and Bounce resets it to 10.
            /// </summary>
            int bounceeffecttime = 0;
            float size = 0;
            float startvolume;
            int type = 0;
            /// <summary>
            /// Number of updates the owner keeps the shot orbiting before releasing it.
            /// </summary>
            int releaseframes = 0;
            /// <summary>
            /// Counts updates spent outside terrain; bouncing only starts after more than 5, so a
            /// shot that starts inside terrain can leave it first.
            /// </summary>
            int outsidelandframes = 0;
            public DesouckShot(Vector2 position2, float shootangle, float initialvolume, int Type, int Releaseframes, Enemy Owner)
            {
                owner = Owner;
                type = Type;
                Init();
                position = position2;
                angle = shootangle;
                // speed stays a unit vector. Update multiplies it by speedmult each step.
                speed = AngleToVector(angle);
                waveoffset = RandAngle();
                wraparound = true;
                releaseframes = Releaseframes;
                //枝
                lightning = new ParticleSp[numlightning];
                particleangle1 = new float[numlightning];
                particleangle2 = new float[numlightning];
                particlemove1 = new float[numlightning];
                particlemove2 = new float[numlightning];
                // Each arc's two ends start at random angles. The second end's turn rate is its
                // own random rate plus the first end's, so the two ends turn at different speeds
                // and the arc's length keeps changing.
                for (int i = 0; i < numlightning; i++)
                {
                    lightning[i] = new ParticleSp(ParticleSpType.Lightning);
                    lightning[i].customlasercolor = true;
                    // Arc colour: in randomized mode, the owner's hue shifted half a turn;
                    // otherwise blue for type 1 or an owner at version 1; otherwise red.
                    if (Enemy.Randomized && owner != null)
                        lightning[i].colortarget = HSV(owner.GetRandomHue() + 0.5f, 1f, 1f, 1f);
                    else if (type == 1 || owner.version == 1)
                        lightning[i].colortarget = new Color(0, 128, 255);
                    else
                        lightning[i].colortarget = new Color(255, 0, 0);
                    particleangle1[i] = RandAngle();
                    particleangle2[i] = RandAngle();
                    particlemove1[i] = RandUnit();
                    particlemove2[i] = RandUnit();
                    particlemove1[i] /= 10f;
                    particlemove2[i] /= 10f;
                    particlemove2[i] += particlemove1[i];
                }
                // Six spark particles mark the spawn, tinted toward cyan for type 0 and toward red
                // otherwise.
                if (type == 0)
                    for (int i = 0; i < 6; i++)
                    {
                        new Particle(position, Vector2.Zero, 3, 0, (float)rand.NextDouble() * 4, new Color((byte)rand.Next(90, 255), 255, 255), Color.Black, RandUnit() * 5, rand.Next(10, 30));
                    }
                else
                    for (int i = 0; i < 6; i++)
                    {
                        new Particle(position, Vector2.Zero, 3, 0, (float)rand.NextDouble() * 4, new Color(255, (byte)rand.Next(90, 255), (byte)rand.Next(90, 255)), Color.Black, RandUnit() * 5, rand.Next(10, 30));
                    }

                if (type == 1)
                    remainingtime += 220;
                startvolume = initialvolume;
            }

            public override void Init()
            {
                base.Init();
            }

            /// <summary>
            /// Before release the shot is pulled onto a circle around its owner. After release it
            /// moves by speed times speedmult, slows over its last 120 updates, bounces off
            /// terrain, plays a pulse sound, and checks hits. Once deleting, it only advances the
            /// fade. Arc endpoints update in every state.
            /// </summary>
            public override void Update()
            {
                frame++;
                bool releasing = true;
                // Release is immediate for owners at version 0, deleted owners and randomized
                // mode; otherwise it waits until frame passes releaseframes.
                if (owner.version == 0 || frame > releaseframes || owner.delete || Enemy.Randomized)
                    remainingtime--;
                else
                {
                    releasing = false;
                    //生み出し中は軌道を中心に向かう
                    Vector2 accpos = owner.position + AngleToVector(frame / 30f) * 100f;
                    // Outside Mission mode the field wraps, so the nearest copy of the target is
                    // chosen. Copies shifted by ±playwidth are checked, and ±playheight too when
                    // looping vertically, so the shot does not cross the whole field to reach it.
                    if (gamemode != GameMode.Mission)
                    {
                        Vector2 accpos2 = owner.position + AngleToVector(frame / 30f) * 100f + new Vector2(playwidth, 0);

                        if (DistanceSq(position, accpos2) < DistanceSq(position, accpos))
                            accpos = accpos2;

                        accpos2 = owner.position + AngleToVector(frame / 30f) * 100f + new Vector2(-playwidth, 0);

                        if (DistanceSq(position, accpos2) < DistanceSq(position, accpos))
                            accpos = accpos2;

                        if (loopvertically)
                        {
                            // The vertical copies are built from the already chosen horizontal
                            // copy, so the check covers diagonal wraps too.
                            accpos2 = accpos + new Vector2(0, playheight);
                            if (DistanceSq(position, accpos2) < DistanceSq(position, accpos))
                                accpos = accpos2;
                            accpos2 = accpos + new Vector2(0, -playheight);
                            if (DistanceSq(position, accpos2) < DistanceSq(position, accpos))
                                accpos = accpos2;
                        }
                    }
                    position = Vector2.Lerp(position, accpos, 0.05f);
                }

                bounceeffecttime--;
                if (deleting)
                {
                    deletepercent += 0.05f;
                    if (deletepercent >= 1)
                        delete = true;
                }
                else
                {
                    // Closes a tenth of the gap each update: growing from 0 toward 1, it reaches
                    // about 0.65 after 10 updates (1 - 0.9^10).
                    size += (totalsize - size) / 10f;
                    // Base speed is 2.5 for type 0 and 3.5 for type 1. Owners above version 0
                    // force 3.5 unless in randomized mode.
                    float speedmult = 2.5f + type;
                    if (owner.version > 0 && !Enemy.Randomized)
                        speedmult = 3.5f;//Random時保護
                    // Speed falls linearly over the last 120 updates; with 60 left it moves at
                    // half speed, and at 0 it stops.
                    if (remainingtime < 120)
                        speedmult *= 1f * remainingtime / 120;
                    position += speed * speedmult;
                    // At 0 the fade begins. deletepercent rises 0.05 per update, so deletion
                    // follows 20 updates later.
                    if (remainingtime <= 0)
                    {
                        deleting = true;
                        for (int i = 0; i < numlightning; i++)
                            lightning[i].fade = true;
                    }
                    // After more than 5 updates outside terrain, touching it reflects the
                    // direction. The extra step along the new direction helps move the shot back
                    // out.
                    if (TerrainCheckCamera(position))
                    {
                        if (outsidelandframes > 5)
                        {
                            float newangle = Bounce(AngleTo(Vector2.Zero, speed), releasing);
                            speed = AngleToVector(newangle);
                            position += speed;
                        }
                    }
                    else
                        outsidelandframes++;
                    // Runs every 15 updates, starting at update 1. Volume falls linearly to 0 at
                    // 300 px from the nearest player. For the first 120 updates it is floored at
                    // startvolume * (1 - frame / 120). Example: update 31, startvolume 1, distance
                    // 450 gives -0.5, which is floored to about 0.74.
                    if (frame % 15 == 1)
                    {
                        float distfromplayer = (float)Math.Sqrt(DistanceSq(position, GetNearestPlayer(position)));
                        float addvolume = (300f - distfromplayer) / 300f;
                        addvolume = MathHelper.Clamp(addvolume, (1f - frame / 120f) * startvolume, addvolume);
                        if (addvolume > 0)
                            Sound.Play("pulse", addvolume * 0.35f, 0, true, position);
                    }
                    // An enemy shot hits players within 29 * size and deletes itself when the
                    // collision call returns more than 1. A player-controlled shot uses a fixed
                    // radius of 30 against enemies.
                    if (isPlayerControlled == false)
                    {
                        collisioninfo.Add("electric:1");
                        delete = CollisionRadiusPlayer(position, (int)(29 * size), 10, owner) > 1;
                    }
                    else
                    {
                        CollisionRadiusEnemy(position, 30, 18, shotid, shottypes);
                    }
                }
                for (int i = 0; i < numlightning; i++)
                {
                    particleangle1[i] += particlemove1[i];
                    particleangle2[i] += particlemove2[i];
                    // Arc ends sit 50 * size from the centre, so they shrink and grow with the
                    // shot and keep updating while fading.
                    lightning[i].position = position + Main.AngleToVector(particleangle1[i]) * 50 * size;
                    lightning[i].position2 = position + Main.AngleToVector(particleangle2[i]) * 50 * size;
                }
            }
            
            /// <summary>
            /// Fades every arc before the shot is removed so no lightning is left behind.
            /// </summary>
            public override void Delete()
            {
                for (int i = 0; i < numlightning; i++)
                    lightning[i].fade = true;
                base.Delete();
            }

            /// <summary>
            /// Sums the offsets of solid pixels in the 9x9 block around the shot, which gives a
            /// vector pointing into the terrain. The new angle works out to 2 * surface - angle +
            /// π. Example: moving right (0) into a wall on the right (surface 0) gives π, so it now
            /// moves left.
            /// </summary>
            public float Bounce(float angle, bool deletable)
            {
                Vector2 bounceoffset = new Vector2(0, 0);
                int extent = 4;
                for (int i = -extent; i < extent + 1; i++)
                    for (int j = -extent; j < extent + 1; j++)
                    {
                        //地形チェック
                        if (TerrainCheckCamera(position + new Vector2(i, j)))
                            bounceoffset += new Vector2(i, j);
                    }
                // A zero sum means no solid pixels, or pixels balanced evenly around the shot.
                // With no usable normal the shot fades out and the angle is returned unchanged.
                if (bounceoffset.X == 0 && bounceoffset.Y == 0)
                {
                    deleting = true;
                    for (int i = 0; i < numlightning; i++)
                        lightning[i].fade = true;
                }
                else
                {
                    float surface = AngleTo(Vector2.Zero, bounceoffset);
                    // Sparks appear at most once per 10 updates, because Update counts
                    // bounceeffecttime down and this resets it to 10.
                    if (bounceeffecttime < 0)
                    {
                        if (isPlayerControlled)
                            for (int i = 0; i < 3; i++)
                            {
                                new Particle(position, Vector2.Zero, 3, 0, 2 + (float)rand.NextDouble() * 2, new Color(255, (byte)rand.Next(90, 255), 255), Color.Black, RandUnit() * 5, rand.Next(10, 30));
                            }
                        else if (type == 0)
                            for (int i = 0; i < 3; i++)
                            {
                                new Particle(position, Vector2.Zero, 3, 0, 2 + (float)rand.NextDouble() * 2, new Color((byte)rand.Next(90, 255), 255, 255), Color.Black, RandUnit() * 5, rand.Next(10, 30));
                            }
                        else
                            for (int i = 0; i < 3; i++)
                            {
                                new Particle(position, Vector2.Zero, 3, 0, 2 + (float)rand.NextDouble() * 2, new Color(255, (byte)rand.Next(90, 255), (byte)rand.Next(90, 255)), Color.Black, RandUnit() * 5, rand.Next(10, 30));
                            }
                        bounceeffecttime = 10;
                    }
                    angle = (float)(0.5 * (-2 * angle + 4 * surface + Math.PI) + Math.PI * 0.5f);
                }
                return angle;
            }
            
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }

            /// <summary>
            /// Draws a dark alpha-blended disc, then additive glows: a pulsing outer body, a fixed
            /// 0.7 core and two expanding coloured rings. Outside Mission mode, copies shifted by
            /// ±playwidth are drawn when the glow reaches past a field edge.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                float blinkframes = 80 + (float)Math.Sin(remainingtime / 10f) * 15;
                blinkframes = 100;
                // The size pulses between 50 and 100 with sin(frame * 2), grows by up to 80 while
                // fading, and drops 25% on two of every four updates. Example: sine at 1,
                // deletepercent 0.5, not a dimmed update gives 100 + 40 = 140.
                blinkframes *= (float)Math.Sin(frame * 2) * 0.25f + 0.75f;
                blinkframes += deletepercent * 80f;
                if (frame % 4 < 2)
                    blinkframes *= 0.75f;
                // Horizontal reach in pixels used to decide whether edge copies are needed.
                // Example: blinkframes 100 at size 1 gives 100 / 128 * 192 = 150.
                float wraparoundrange = blinkframes / 128 * size * 64f * 3;

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                for (int i = -1; i <= 1; i++)
                {
                    if (gamemode != GameMode.Mission || i == 0)
                    {
                        // The copy shifted left by playwidth is needed only when the glow spills
                        // past the right edge, and the right copy only when it spills past X 0.
                        if (i == -1 && position.X + wraparoundrange < playwidth)
                            continue;//左端
                        if (i == 1 && position.X - wraparoundrange > 0)
                            continue;//右端
                        for (int j = 0; j < 1; j++)
                            DrawBasic(spriteBatch, particlegraphics, position + new Vector2(i * playwidth, 0), new Rectangle(769, 1, 62, 62), 0, 1f * Vector2.One * size * 3
, new Color(0f, 0f, 0f, 1 - deletepercent));
                    }

                }

                spriteBatch.End();



                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                for (int i = -1; i <= 1; i++)
                {
                    if (gamemode != GameMode.Mission || i == 0)
                    {
                        if (i == -1 && position.X + wraparoundrange < playwidth)
                            continue;//左端
                        if (i == 1 && position.X - wraparoundrange > 0)
                            continue;//右端
                        //本体
                        DrawBasic(spriteBatch, shottexture, position + new Vector2(i * playwidth, 0), new Rectangle(385, 1, 126, 126), 0, Vector2.One * (blinkframes / 128) * size, new Color(1, 1, 1, 1 - deletepercent));
                        DrawBasic(spriteBatch, shottexture, position + new Vector2(i * playwidth, 0), new Rectangle(385, 1, 126, 126), 0, Vector2.One * 0.7f * size, new Color(1, 1, 1, (1 - deletepercent) * 0.8f));
                        //色
                        for (int k = 0; k < 2; k++)
                        {
                            // Two rings, k = 0 and k = 1, each get a colour by priority. The order
                            // is player-controlled, then randomized hue (lightened to white for k
                            // = 1), then a Pokkaf owner, then an owner at version 2, then type 1
                            // or an owner at version 1, then the default green-to-cyan.
                            Color c = new Color(0, 1, k);
                            if (isPlayerControlled)
                                c = new Color(k, 0, 1);
                            else if (Enemy.Randomized && owner != null)
                            {
                                c = HSV(owner.GetRandomHue(), 1, 1, 1);
                                c = Color.Lerp(c, Color.White, k);
                            }
                            else if (owner is Pokkaf)
                                c = new Color(1, k, 1);//Rainbow
                            else if (owner.version == 2)
                                c = new Color(k, k, 1 - k);//Hyper
                            else if (type == 1 || owner.version == 1)
                                c = new Color(1, k, 0);
                            // bladermul rises from 0 and restarts every brickheight updates. The
                            // ring scales by 3 * bladermul and fades by 1 - bladermul. The k * 30
                            // offset staggers the two rings, and version 2 owners cycle three
                            // times as fast.
                            float bladermul;
                            if (owner.version == 2)
                                bladermul = (frame * 3 + k * 30) % brickheight / 60f;
                            else
                                bladermul = (frame + k * 30) % brickheight / 60f;
                            DrawBasic(spriteBatch, shottexture, position + new Vector2(i * playwidth, 0), new Rectangle(385, 1, 126, 126), 0, Vector2.One * (blinkframes / 128) * size * (bladermul * 3), new Color(c, (1 - deletepercent) * (1 - bladermul)));
                        }
                    }
                }
                spriteBatch.End();
            }

            /// <summary>
            /// A reflected shot gets a fresh 350-update lifetime, and its arcs turn green.
            /// </summary>
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                remainingtime = 350;
                base.Reflect(newshottype, reflectpoint);
                for (int i = 0; i < numlightning; i++)
                    lightning[i].colortarget = new Color(0, 255, 0);
            }
        }

        public partial class Vopila : Enemy
        {
            float leganimation = 0;
            /// <summary>
            /// Not assigned at declaration, so these arrays stay null until assigned.
            /// </summary>
            public Vector2[] leg, legspeed;
            float angle = 0, angvel = 0, angvelsoft = 0, bodyrotation = 0, bodyrotationtarget = 0,
                bodyrotationwave = 0;
            bool riding = false, attacking = false;
            int attacktype = 0;
            float attackframe = 0;
            int attackdir = 0;
            bool firedlaserbeam = false;
            float timeuntilattack = 0;
            int attackgraphicindex;
            /// <summary>
            /// Both parts keep a point list and a rotated point list. None of the four lists is
            /// created here, so each is null until assigned.
            /// </summary>
            List<Vector2> bodycollision;
            List<Vector2> bodycollisionrotated;
            List<Vector2> treadcollision;
            List<Vector2> treadcollisionrotated;
            float hoverlower = 0;
            int platformframe = 0;
        }
    }
}
