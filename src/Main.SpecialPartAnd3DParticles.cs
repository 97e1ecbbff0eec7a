/*
 * Runs per-frame behaviour and drawing for three kinds of effect objects nested in Main.
 * ParticleSp covers stretched line segments (Normal, Wind, PlasmaWind), Laser beams and small
 * animated Fire and Water sprites: its first Update turns the savefirecolor and saveicecolor flags
 * into a sprite row or a colortarget, and later updates move, recolor and fade it. Laser-like
 * beams also scatter ordinary Particle sparks along their length, with the static Main.Particle
 * element flags set only for that loop. ParticlePart is a spinning piece of enemy debris that
 * falls, leaves a trail of Fire ParticleSp sprites and bursts into more of them on terrain or
 * below the play area. Particle3D holds a textured vertex array with blend settings, plus helpers
 * that turn pixel coordinates into texture and screen units; ParticlePart and Particle3D add
 * themselves to Main's shared lists when constructed, and ParticleSp and ParticlePart signal they
 * are finished by setting delete.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        
        public partial class ParticleSp : Particle
        {
            /// <summary>
            /// Each value selects a sprite row in SetFireColor and a tint in GetFireColor.
            /// </summary>
            public enum FireColor { Orange, Purple, Green, Gold, Blue }
            /// <summary>
            /// Each value selects a sprite row in SetWaterColor.
            /// </summary>
            public enum WaterColor { Blue, Purple, Orange }


            /// <summary>
            /// Advances one frame. Line types move both endpoints and flicker, laser-like beams
            /// re-roll their color and thickness and emit sparks, and Fire and Water sprites
            /// animate, shrink and fade; removal is signalled only by setting delete.
            /// </summary>
            public override void Update()
            {
                // One-time element setup, guarded by updatedforelement, which is set at its end;
                // it turns the savefirecolor/saveicecolor pair into a sprite row, a type change or
                // a colortarget.
                if (!updatedforelement)
                {
                    if (type == ParticleSpType.Fire && savefirecolor)
                    {
                        // Fire with the fire flag uses row 65, the Orange row of SetFireColor.
                        // With ice as well, a coin flip either moves it to row 65+232=297 (the
                        // Gold row) or turns it into a Water sprite at row 129+76=205 (the Orange
                        // row of SetWaterColor).
                        graphics.Y = 65;
                        if (saveicecolor)
                        {
                            int rand = Main.rand.Next(0, 2);
                            if (rand == 0)
                                graphics.Y += 232;
                            else
                            {
                                type = ParticleSpType.Water;
                                graphics = new Rectangle(1, 129, 34, 34);
                                graphics.Y += 76;
                            }
                        }
                    }
                    if (type == ParticleSpType.Normal || type == ParticleSpType.Laser || type == ParticleSpType.Wind || type == ParticleSpType.PlasmaWind)
                    {
                        if (type == ParticleSpType.PlasmaWind)
                            noflash = true;
                        // Because bothcurrent is tested first, the outcome is: both flags give the
                        // first color, ice alone the second, and fire alone or neither flag the
                        // third.
                        bool bothcurrent = saveicecolor && savefirecolor;
                        bool current = saveicecolor && (!savefirecolor || Main.rand.Next(0, 2) == 0);
                        if (customlasercolor)
                        {
                            if (bothcurrent)
                                colortarget = new Color(255, 255, 255);
                            else if (current)
                                colortarget = new Color(0, 128, 255);
                            else
                                colortarget = new Color(255, 0, 0);
                            // Non-laser line types take the channel-wise complement, since their
                            // drawn color is 1 minus a fraction of colortarget: red (255,0,0)
                            // becomes (0,255,255) and blue (0,128,255) becomes (255,127,0); alpha
                            // stays 255.
                            if (type != ParticleSpType.Laser)
                            {
                                colortarget.R = (byte)(255 - colortarget.R);
                                colortarget.G = (byte)(255 - colortarget.G);
                                colortarget.B = (byte)(255 - colortarget.B);
                            }
                        }
                        else
                        {
                            // Without a preset color the same three-way choice is made, and
                            // non-laser types receive the complementary values directly: black,
                            // (255,128,0) or (0,255,255).
                            if (type == ParticleSpType.Laser)
                            {
                                if (bothcurrent)
                                    colortarget = new Color(255, 255, 255);
                                else if (current)
                                    colortarget = new Color(0, 128, 255);
                                else
                                    colortarget = new Color(255, 0, 0);
                            }
                            else
                            {
                                if (bothcurrent)
                                    colortarget = new Color(0, 0, 0);
                                else if (current)
                                    colortarget = new Color(255, 128, 0);
                                else
                                    colortarget = new Color(0, 255, 255);
                            }
                            // Marks colortarget as chosen, so later frames take the custom color
                            // path and this block's next run keeps the stored target.
                            customlasercolor = true;
                        }
                    }
                    // A Fire particle made while iceColor is set becomes a plain white Water
                    // sprite at row 129, after the fire-row handling above has run.
                    if (type == ParticleSpType.Fire)
                    {
                        if (iceColor)
                        {
                            type = ParticleSpType.Water;
                            graphics = new Rectangle(1, 129, 34, 34);
                            color = Color.White;
                        }
                    }
                    updatedforelement = true;
                }

                // laserwidth grows by laserwidthadd for laserwidthaddframes frames and then holds;
                // for example, an add of 0.1 for 5 frames raises it by 0.5.
                if (laserwidthaddframes > 0)
                {
                    laserwidth += laserwidthadd;
                    laserwidthaddframes--;
                }

                if (type == ParticleSpType.Normal || type == ParticleSpType.Wind || type == ParticleSpType.PlasmaWind) //big line
                {
                    // Outside Mission mode a wrapping segment is shifted by one playwidth only
                    // when both endpoints have left through the same side, so the shift never
                    // separates the two ends.
                    if (wrap && Main.gamemode != GameMode.Mission)
                    {
                        if (this.position.X > Main.playwidth && this.position2.X > Main.playwidth)
                        {
                            this.position2.X -= Main.playwidth;
                            this.position.X -= Main.playwidth;
                        }
                        if (this.position.X < 0f && this.position2.X < 0f)
                        {
                            this.position2.X += Main.playwidth;
                            this.position.X += Main.playwidth;
                        }
                    }
                    // The angle points from position to position2, and the sprite length is
                    // distance/100; endpoints 150 apart give scale.X 1.5.
                    this.angle = (float)Math.Atan2(this.position2.Y - this.position.Y, this.position2.X - this.position.X);
                    this.scale.X = (float)Math.Sqrt((double)(((this.position.X - this.position2.X) * (this.position.X - this.position2.X)) + ((this.position.Y - this.position2.Y) * (this.position.Y - this.position2.Y)))) / 100f;
                    // A wrapping segment longer than 300 units is drawn with zero length for this
                    // frame.
                    if (this.scale.X > 3 && this.wrap)
                    {
                        this.scale.X = 0;
                    }
                    // Only the first endpoint accelerates; position2 keeps moving at a constant
                    // speed2.
                    this.position += this.speed;
                    this.position2 += this.speed2;
                    this.speed += this.acceleration;
                    // Sprite cell, flip and flicker are re-rolled every third frame for Normal and
                    // every second frame for the other line types, using the frame count before
                    // this update increments it.
                    if ((this.frame % 3 == 0 && this.type == ParticleSpType.Normal) || (this.frame % 2 == 0 && this.type != ParticleSpType.Normal))
                    {
                        // Picks one of five 126x62 cells spaced 128 pixels apart on row 65; wind
                        // types use the same cells 832 pixels lower.
                        graphics = new Rectangle(1 + Main.rand.Next(0, 5) * 128, 65, 126, 62);
                        if (type == ParticleSpType.Wind || type == ParticleSpType.PlasmaWind)
                            graphics.Y += 832;
                        if (Main.rand.Next(0, 2) == 0)
                        {
                            this.flip = SpriteEffects.FlipVertically;
                        }
                        else
                        {
                            this.flip = SpriteEffects.None;
                        }
                        if (type != ParticleSpType.PlasmaWind || noflash)
                        {
                            // colorsubtract is n/255/255 for n in 50..254, so each channel becomes
                            // 1 - target*n/65025. For a target R of 255 and n 127 that is 1 -
                            // 255*127/65025, about 0.50; a target channel of 0 leaves that channel
                            // at full strength.
                            this.colorsubtract = ((Main.rand.Next(50, 255) / 255f) / 255f);
                            this.color = new Color(1f - (this.colortarget.R * this.colorsubtract), 1f - (this.colortarget.G * this.colorsubtract), 1f - (this.colortarget.B * this.colorsubtract),this.colortarget.A/255f);
                            // Wind types fade through alpha, while Normal fades by shrinking
                            // basescale with the same fadepercent.
                            if (type == ParticleSpType.Wind || type == ParticleSpType.PlasmaWind)
                                color.A = (byte)(colortarget.A * (1 - fadepercent));
                            if (this.type == ParticleSpType.Normal)
                                this.basescale = (float)Main.rand.Next(2, 5) / 10f * (1f - fadepercent);
                            else
                                this.basescale = (float)Main.rand.Next(3, 5) / 10f;
                            // Deletion is only checked on these re-roll frames, so a completed
                            // fade can linger for one or two more frames.
                            if (fadepercent >= 1f)
                            {
                                delete = true;
                            }
                        }
                    }
                    if (type != ParticleSpType.PlasmaWind || noflash)
                    {
                        // Height is recomputed every frame from basescale and laserwidth, so
                        // laserwidth growth shows between re-rolls; the particles cheat doubles
                        // it.
                        this.scale.Y = this.basescale * this.laserwidth;
                        if (Cheats.Active(Cheat.Particles))
                            scale.Y *= 2;
                    }
                    // Fading starts only when deletetime reaches exactly 0; a deletetime that
                    // starts at 0 or below counts past it and never starts the fade here.
                    this.deletetime--;
                    if (this.deletetime == 0)
                    {
                        this.fade = true;
                    }
                    this.frame++;
                    // With the particles cheat the fade runs at a third of deletespeed, so it
                    // lasts three times as long.
                    if (this.fade)
                    {
                        if (Cheats.Active(Cheat.Particles))
                            fadepercent += deletespeed/3f;
                        else
                            fadepercent += deletespeed;
                    }
                }
                else if (this.type == ParticleSpType.Laser) //laserparticle
                {
                    // Laser length is distance/60 and is drawn from position (see Draw),
                    // collapsing when longer than 240 units while wrapping; lasers have no
                    // acceleration and no wrap shift.
                    this.angle = (float)Math.Atan2(this.position2.Y - this.position.Y, this.position2.X - this.position.X);
                    this.scale.X = (float)Math.Sqrt((double)(((this.position.X - this.position2.X) * (this.position.X - this.position2.X)) + ((this.position.Y - this.position2.Y) * (this.position.Y - this.position2.Y)))) / 60f;
                    if (this.scale.X > 4 && this.wrap)
                    {
                        this.scale.X = 0;
                    }
                    this.position += this.speed;
                    this.position2 += this.speed2;
                    this.deletetime--;
                    if (this.deletetime == 0)
                    {
                        this.fade = true;
                    }
                    this.frame++;
                    if (this.fade)
                    {
                        if (Cheats.Active(Cheat.Particles))
                            fadepercent += deletespeed / 3f;
                        else
                            fadepercent += deletespeed;
                    }
                }

                // Laser and PlasmaWind beams re-roll and emit sparks on frames where the already
                // incremented counter is even.
                if (type == ParticleSpType.Laser || type == ParticleSpType.PlasmaWind)
                {
                    if (this.frame % 2 == 0)
                    {
                        float randadd;
                        // Color and thickness are re-rolled for lasers, and for PlasmaWind only
                        // when noflash is clear; with noflash the color moves from colorstart to
                        // colortarget as fadepercent goes from 0 to 1.
                        if (type == ParticleSpType.Laser || !noflash)
                        {
                            if (noflash)
                                color = Color.Lerp(colorstart, colortarget, fadepercent);
                            else if (!this.customlasercolor)
                            {
                                if (this.lasercolor == 0)
                                {
                                    this.color = new Color((Main.rand.Next(200, 255) / 255f),
                                                            (Main.rand.Next(80, 255) / 255f),
                                                            (Main.rand.Next(80, 255) / 255f));
                                }
                                else if (this.lasercolor == 1)
                                {
                                    this.color = new Color((Main.rand.Next(80, 255) / 255f),
                                                            (Main.rand.Next(200, 255) / 255f),
                                                            (Main.rand.Next(200, 255) / 255f));
                                }
                                else if (this.lasercolor == 2)
                                {
                                    this.color = new Color(1f,
                                                            (Main.rand.Next(0, 255) / 255f),
                                                            (Main.rand.Next(0, 255) / 255f));
                                }
                                else if (this.lasercolor == 3)
                                {
                                    this.color = new Color((Main.rand.Next(0, 255) / 255f),
                                                            (Main.rand.Next(0, 255) / 255f),
                                                            1f);
                                }
                                else if (this.lasercolor == 4)
                                {
                                    this.color = new Color((Main.rand.Next(0, 255) / 255f),
                                                            1,
                                                            (Main.rand.Next(0, 255) / 255f));
                                }
                                else if (this.lasercolor == 5)
                                {
                                    this.color = new Color((Main.rand.Next(200, 255) / 255f),
                                                            (Main.rand.Next(200, 255) / 255f),
                                                            (Main.rand.Next(0, 255) / 255f));
                                }
                                else if (this.lasercolor == 6)
                                {
                                    randadd = Main.rand.Next(0, 255) / 255f;
                                    this.color = new Color(1,
                                                            randadd,
                                                            randadd);
                                }
                            }
                            else
                            {
                                // Each channel is drawn at random between its target channel
                                // and 255.
                                this.color = new Color((byte)(255 - (255 - this.colortarget.R) * (float)Main.rand.NextDouble()),
                                                        (byte)(255 - (255 - this.colortarget.G) * (float)Main.rand.NextDouble()),
                                                        (byte)(255 - (255 - this.colortarget.B) * (float)Main.rand.NextDouble()),
                                                        this.colortarget.A);
                            }
                            // Thickness is a random fraction between minlaserwidth and 1, shrunk
                            // by the fade and scaled by laserwidth*0.3: minlaserwidth 0.5, roll
                            // 0.5, fade 0.2 and laserwidth 1 give 0.75*0.8*0.3 = 0.18, tripled for
                            // PlasmaWind.
                            scale.Y = (((float)Main.rand.NextDouble() * (1f - minlaserwidth)) + minlaserwidth) * (1f - fadepercent) * this.laserwidth*0.3f;
                            if(type == ParticleSpType.PlasmaWind)
                                scale.Y *= 3;
                            if (Cheats.Active(Cheat.Particles))
                                scale.Y *= 2;
                            if (fadepercent >= 1f)
                            {
                                delete = true;
                            }
                        }
                        // This particle's own element flags are copied into the static
                        // Main.Particle flags just for the spark loop, and both are reset to false
                        // once it ends.
                        Main.Particle.fireColor = savefirecolor;
                        Main.Particle.iceColor = saveicecolor;
                        // firemod doubles the strength argument of every spark when the fire flag
                        // is set.
                        float firemod = 1f;
                        if (Main.Particle.fireColor)
                            firemod = 2f;
                        // Unit vector along the beam. Sparks get a velocity along it of 3*k/100
                        // for k in -100..100, so between -3 and 3 units per frame in either
                        // direction.
                        Vector2 extrapos = new Vector2((float)Math.Cos(this.angle),(float)Math.Sin(this.angle));
                        // The spark count grows with beam length: particlepercent 0.5 and scale.X
                        // 2 give i < 10, so 10 sparks.
                        for (int i = 0; i < ((this.particlepercent * this.scale.X) * 10f);i++)
                        {
                            // Each spark starts at a random point along the segment; without wrap,
                            // points that fail Main.OnScreen with margin -5 are skipped and
                            // nothing is spawned for them.
                            float goodscreenpercent = (float)Main.rand.NextDouble();
                            if (this.wrap || Main.OnScreen(this.position + ((this.position2 - this.position) * goodscreenpercent), -5))
                            {
                                if (Main.Particle.iceColor)
                                {
                                    // With ice alone every spark is the type-4 particle at a third
                                    // of the strength with lifetime argument 20; with both flags
                                    // only about one in five is, and the rest fall through to the
                                    // sparks below.
                                    if (!Main.Particle.fireColor || Main.rand.Next(0, 5) == 0)
                                    {
                                        new Particle(this.position + ((this.position2 - this.position) * goodscreenpercent), 
                                            (3*extrapos*Main.rand.Next(-100,101)/100), 
                                            4, //theparticleextra
                                            firemod*(1-fadepercent)/3f, 
                                            0f, color, this.color, Main.rand.Next(-100, 101) / 10f, 20,
                                            layer == 0 ? 3 : 0);
                                        continue;
                                    }
                                }
                                // Otherwise a type-2 spark is made, unless squareparticles is set
                                // and fire is off, in which case a type-5 square at half strength,
                                // turned to the beam angle, is used instead.
                                if(!squareparticles || Main.Particle.fireColor)
                                    new Particle(this.position + ((this.position2 - this.position) * goodscreenpercent), 3*extrapos*Main.rand.Next(-100,101)/100, 2, firemod*(1 - fadepercent), 0f, color, this.color, Main.rand.Next(-100, 101) / 10f, 10,
                                        layer == 0 ? 3 : 0);
                                else
                                {
                                    new Particle(this.position + ((this.position2 - this.position) * goodscreenpercent), 3*extrapos*Main.rand.Next(-100,101)/100, 
                                        5, firemod*(1 - fadepercent) * 0.5f, 0.5f, color, this.color, 0,
                                        10,new Vector2(1,1),new Vector2(1,0),angle,
                                        layer == 0 ? 3 : 0);
                                }
                            }
                        }

                        // endparticle adds one stationary particle at the start point on every
                        // spark frame.
                        if (endparticle)
                            new Particle(this.position, Vector2.Zero, 2, firemod*(1 - fadepercent), 0f, color, Color.Black, 0f, 3,0);
                        Main.Particle.fireColor = false;
                        Main.Particle.iceColor = false;
                    }
                }
                else if (type == ParticleSpType.Water || type == ParticleSpType.Fire)
                {
                    // Fire and Water sprites move with acceleration, grow by scaleadd each frame
                    // and are deleted once either axis goes negative; scale 2 with scaleadd -0.5
                    // reaches -0.5 on the fifth update.
                    this.frame++;
                    float randadd = 1f;
                    // randadd scales the fade speed, so under the particles cheat fading runs at
                    // 0.3 of its usual rate.
                    if (Cheats.Active(Cheat.Particles))
                        randadd = 0.3f;
                    this.scale += this.scaleadd;
                    if (this.scale.X < 0f || this.scale.Y < 0f)
                        delete = true;
                    this.position += this.speed;
                    this.speed += this.acceleration;
                    // Every fourth frame lasercolor steps through 0..5 as the animation frame:
                    // Fire cells are 40 pixels apart from x 705, Water cells 35 apart from x 0.
                    if (this.frame % 4 == 0)
                    {
                        this.lasercolor = (this.lasercolor + 1) % 6;
                        if (this.type == ParticleSpType.Fire)
                        {
                            graphics.X = 705 + this.lasercolor * 40;
                        }
                        else
                        {
                            graphics.X = this.lasercolor * 35;
                        }
                        
                    }
                    // color1.A holds the alpha used by Draw; it copies color.A until fading
                    // starts, then falls as color.A*(1-fadepercent).
                    this.color1.A = this.color.A;
                    if (this.fade)
                    {
                        this.fadepercent += this.deletespeed * randadd;
                        this.color1.A = (byte)(this.color.A * (1f - fadepercent));
                        if (fadepercent >= 1f)
                            delete = true;
                    }
                    // Under the particles cheat deletetime counts down only every fourth frame, so
                    // the wait before fading lasts four times as long.
                    if(this.frame % 4 == 0 || !Cheats.Active(Cheat.Particles))
                        this.deletetime--;
                    if (this.deletetime == 0)
                    {
                        this.fade = true;
                    }
                }
            }
            /// <summary>
            /// Only the sprite row changes: orange 65, purple 105, green 257, gold 297, blue 337;
            /// any other value leaves graphics.Y unchanged.
            /// </summary>
            public void SetFireColor(FireColor c) //not modular yay.
            {
                if (c == FireColor.Orange)
                {
                    graphics.Y = 65;
                }
                if (c == FireColor.Purple)
                {
                    graphics.Y = 105;
                }
                if (c == FireColor.Green)
                {
                    graphics.Y = 257;
                }
                if (c == FireColor.Gold)
                {
                    graphics.Y = 297;
                }
                if (c == FireColor.Blue)
                {
                    graphics.Y = 337;
                }
            }
            /// <summary>
            /// Only the sprite row changes; purple and orange sit 36 and 76 pixels below the blue
            /// row at 129.
            /// </summary>
            public void SetWaterColor(WaterColor c) //not modular yay.
            {
                if (c == WaterColor.Blue)
                {
                    graphics.Y = 129;
                }
                if (c == WaterColor.Purple)
                {
                    graphics.Y = 129 + 36;
                }
                if (c == WaterColor.Orange)
                {
                    graphics.Y = 129 + 76;
                }
            }
            /// <summary>
            /// Tint matching each FireColor; any other value gives white.
            /// </summary>
            public static Color GetFireColor(FireColor fc)
            {
                if (fc == FireColor.Orange)
                    return new Color(1f, 0.4f, 0f);
                if (fc == FireColor.Purple)
                    return new Color(1f, 0f, 1f);
                if (fc == FireColor.Green)
                    return new Color(0.3f, 1f, 0.3f);
                if (fc == FireColor.Gold)
                    return new Color(1f, 0.9f, 0f);
                if (fc == FireColor.Blue)
                    return new Color(0.5f, 0.8f, 1f);
                return Color.White;
            }
            /// <summary>
            /// Each channel is shifted by a random -50..50 and cast to byte, which in the default
            /// unchecked context wraps instead of clamping: Orange's red 255+30 becomes 29, and its
            /// blue 0-10 becomes 246.
            /// </summary>
            public static Color GetFireColorRandom(FireColor fc)
            {
                Color color = GetFireColor(fc);
                color.R = (byte)(color.R + Main.rand.Next(-50, 51));
                color.G = (byte)(color.G + Main.rand.Next(-50, 51));
                color.B = (byte)(color.B + Main.rand.Next(-50, 51));
                return color;
            }
            /// <summary>
            /// Deleted particles are skipped. Line types pivot at (14,32) in their cell, lasers at
            /// (0,31) so they extend from position toward position2, and Fire/Water sprites pivot
            /// at their centre with alpha taken from color1.A.
            /// </summary>
            public void Draw(SpriteBatch spriteBatch, Texture2D particlegraphics, Vector2 positionadd = default(Vector2))
            {
                if (delete)
                    return;
                if (this.type == ParticleSpType.Normal || this.type == ParticleSpType.Wind || this.type == ParticleSpType.PlasmaWind)
                    spriteBatch.Draw(particlegraphics, this.position + positionadd, this.graphics, this.color, this.angle, new Vector2(14, 32), this.scale, this.flip, 0f);
                else if (this.type == ParticleSpType.Laser)
                {
                    spriteBatch.Draw(particlegraphics, this.position + positionadd, this.graphics, this.color, this.angle, new Vector2(0f, 31), this.scale,SpriteEffects.None, 0f);
                }
                else if (this.type == ParticleSpType.Fire || this.type == ParticleSpType.Water)
                {
                    spriteBatch.Draw(particlegraphics, this.position + positionadd, this.graphics, new Color(this.color, this.color1.A), this.angle, new Vector2(graphics.Width / 2, graphics.Height / 2), this.scale, SpriteEffects.None, 0f);
                }
            }
        }



        /// <summary>
        /// A piece of enemy debris that spins, falls under gravity, trails Fire sprites and bursts
        /// when it lands or drops out of view; constructing one adds it to Main.particlesparts.
        /// </summary>
        public class ParticlePart
        {
            public bool huechange;
            public bool isDayelo;
            public bool isFriendly;
            public Vector2 position;
            public Vector2 speed;
            public Vector2 origin;
            public Vector2 scale;
            public Rectangle rect;
            public float rotation;
            public float rotationvel;
            public int timer;
            public bool delete;
            
            SpriteEffects flip;
            /// <summary>
            /// Stays 1 for enemytype 0; enemytype 1 sets 0.25.
            /// </summary>
            float explodemod = 1;

            /// <summary>
            /// Tables for enemytype 0, indexed by particletype: source x, source y (all 0 before
            /// the enemysubtype shift), square size, and spawn offset from the enemy's position.
            /// </summary>
            static int[] x1 = new int[]{104,0,64,84, 32};
            static int[] y1 = new int[5];
            static int[] size1 = new int[] { 20, 32, 20, 20, 32};
            static int[] xo1 = new int[] { -1, 0, 11, -12, 0};
            static int[] yo1 = new int[] { -20, 0, 13, 13, -6};

            /// <summary>
            /// Tables for enemytype 1 with the same layout, all cells taken from row 128.
            /// </summary>
            static int[] x2 = new int[] { 0, 64, 96, 128 };
            static int[] y2 = new int[] { 128, 128, 128, 128 };
            static int[] size2 = new int[] { 64, 32, 32, 32 };
            static int[] xo2 = new int[] { 0, -18, -19, -35 };
            static int[] yo2 = new int[] { 0, -30, -28, -28 };

            /// <summary>
            /// particletype must index the chosen tables (0..4 for enemytype 0, 0..3 for enemytype
            /// 1), or array access throws. Any other enemytype leaves rect, scale and origin at
            /// their defaults, giving a zero-size piece.
            /// </summary>
            public ParticlePart(int enemytype, int enemysubtype, int particletype, Vector2 spawnposition, Vector2 spawnspeed, float randomspeedadd,bool dayelo, bool hue, bool friendly, float spawnangle, SpriteEffects Flip)
            {
                this.flip = Flip;
                isDayelo = dayelo;
                huechange = hue;
                isFriendly = friendly;
                if (enemytype == 0)
                {
                    // Each enemysubtype moves the source cell 32 pixels down; subtype 4 instead
                    // uses the cell 128 pixels to the right on row 0.
                    rect = new Rectangle(x1[particletype], y1[particletype]+enemysubtype*32, size1[particletype], size1[particletype]);
                    if (enemysubtype == 4)
                    {
                        rect.X += 128;
                        rect.Y = 0;
                        enemysubtype = 0;
                    }
                    origin = new Vector2(size1[particletype] / 2);
                    scale = new Vector2(1);
                    position = spawnposition + new Vector2(xo1[particletype], yo1[particletype]);
                    rotation = spawnangle;
                    rotationvel = (float)Main.rand.NextDouble() * 0.6f - 0.3f;
                }
                if (enemytype == 1)
                {
                    // A factor of 0.25 quarters the screen shake, explosion volume and burst
                    // sprite size for this enemy type.
                    this.explodemod = 0.25f;
                    rect = new Rectangle(x2[particletype], y2[particletype] + enemysubtype * 32, size2[particletype], size2[particletype]);
                    origin = new Vector2(size2[particletype] / 2);
                    scale = new Vector2(0.75f);
                    Vector2 posadd = new Vector2(xo2[particletype], yo2[particletype]);
                    // When flipped horizontally both components of the offset are negated,
                    // mirroring the spawn point through the enemy's position.
                    if (flip == SpriteEffects.FlipHorizontally)
                        posadd = -posadd;
                    position = spawnposition + posadd + new Vector2(0);
                    rotation = spawnangle;
                    rotationvel = (float)Main.rand.NextDouble() * 0.3f - 0.15f;
                }

                speed = spawnspeed;
                // The random push has a whole-degree direction and a length up to randomspeedadd;
                // randomspeedadd 2 at 90 degrees with a roll of 0.5 adds 1 to speed.Y.
                if (randomspeedadd > 0)
                {
                    float randomangle = MathHelper.ToRadians(Main.rand.Next(0, 360));
                    speed.X += (float)Math.Cos(randomangle) * (float)Main.rand.NextDouble() * randomspeedadd;
                    speed.Y += (float)Math.Sin(randomangle) * (float)Main.rand.NextDouble() * randomspeedadd;
                }
                timer = 0;
                Main.particlesparts.Add(this);
            }
            /// <summary>
            /// Moves, wraps and spins the piece, then either bursts it and sets delete, or applies
            /// gravity and may drop a trail sprite.
            /// </summary>
            public void Update()
            {
                position += speed;
                this.position = Main.Loop(this.position);
                rotation += rotationvel;

                // Bursts on terrain after the first six updates (timer above 5), or past the
                // bottom: playheight without vertical looping, or 10 pixels below the camera view
                // with it. && binds tighter than ||, so the timer only gates the terrain test.
                if (Main.TerrainCheckCamera(position) && timer > 5 || (!loopvertically && position.Y > playheight || loopvertically && position.Y > cameray + screenheight + 10))
                {
                    // Pieces wider than 16 also flash, shake the screen and play the explosion
                    // sound at the piece's position.
                    if (rect.Width > 16)
                    {
                        new Particle(position, Vector2.Zero, 0, 0, 5, new Color(255, 255, 0, 200), Color.TransparentBlack, 0f, 20, 1);
                        Main.ShakeScreen(15, 2 * explodemod);
                        Sound.Play("explode", 0.3f*explodemod, Main.RandUnit() * 0.3f + 0.7f, true, position);
                    }
                    float angle = (float)Math.Atan2(speed.Y, speed.X);
                    // Burst size grows with width: 4 + width/5 gives 8 sprites for width 20, 11
                    // for 32 and 17 for 64.
                    for (int i = 0; i < 4 + rect.Width / 5f; i++)
                    {
                        float randsize = (float) Main.rand.NextDouble() * rect.Width * 0.1f * explodemod;
                        ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                        p.position = this.position;
                        float add = (float)Main.rand.NextDouble() * 5f;
                        // Sprites spray backwards along the travel angle plus 180 degrees, with a
                        // random -40..39 degree spread, at 0 to 5 units per frame.
                        float randangle = MathHelper.ToRadians(Main.rand.Next(-40, 40)+180) + angle;
                        p.speed.X = (float)Math.Cos(randangle) * add;
                        p.speed.Y = (float)Math.Sin(randangle) * add;
                        p.scale = new Vector2(randsize, randsize);
                        p.angle = randangle;
                        p.deletetime = Main.rand.Next(1,50);
                        // Each shrinks by its size/(10..29) per frame, so it reaches zero in about
                        // 10 to 29 updates unless its fade ends it first.
                        p.scaleadd = new Vector2(-randsize / Main.rand.Next(10, 30));
                    }
                    delete = true;
                    return;
                }
                // Gravity of 0.15 per update applies only while the piece is still flying.
                this.speed.Y += 0.15f;
                this.timer++;
                // Every second update leaves a trail sprite moving at -0.3 to 0.1 times the
                // piece's velocity, so mostly backwards.
                if (this.timer % 2 == 0)
                {
                    ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                    p.position = this.position;
                    p.speed.X = this.speed.X * (float)(-0.3 + Main.rand.NextDouble() * 0.4);
                    p.speed.Y = this.speed.Y * (float)(-0.3 + Main.rand.NextDouble() * 0.4);

                    float add = (float)Main.rand.NextDouble() * 5f;
                    // Trail size is up to explodemod*width/64, for example up to 0.25 for a
                    // 64-wide enemytype-1 piece, shrinking to zero over 10 to 19 updates.
                    float randsize = (float)Main.rand.NextDouble() * this.explodemod * rect.Width / 64f;
                    p.speed.X = this.speed.X * (float)(-0.3 + Main.rand.NextDouble() * 0.4);
                    p.speed.Y = this.speed.Y * (float)(-0.3 + Main.rand.NextDouble() * 0.4);
                    p.scale = new Vector2(randsize, randsize);
                    p.angle = MathHelper.ToRadians(Main.rand.Next(0, 360));
                    p.deletetime = Main.rand.Next(1, 50);
                    p.scaleadd = new Vector2(-randsize / Main.rand.Next(10, 20));

                    // The trail sprite is then scattered to a random point within width/2 of the
                    // piece.
                    add = (float)MathHelper.ToRadians(Main.rand.Next(0, 360));
                    randsize = (float)Main.rand.NextDouble() * rect.Width / 2;
                    p.position += new Vector2((float)Math.Cos(add) * randsize, (float)Math.Sin(add) * randsize);
                }
            }
            public void Draw(SpriteBatch spriteBatch, Texture2D particlegraphics, Vector2 positionadd)
            {
                // Casting to int truncates toward zero, so the piece is drawn on whole pixels,
                // untinted.
                int xadd = (int)(position.X + positionadd.X);
                int yadd = (int)(position.Y + positionadd.Y);
                
                spriteBatch.Draw(particlegraphics, new Vector2((int)(xadd), (int)(yadd)), this.rect, Color.White, this.rotation, this.origin, this.scale, flip, 0f);
            }
        }

        public partial class Particle3D
        {
            public Texture2D texture;
            public PrimitiveType primitivetype;
            public VertexPositionColorTexture[] vertices;
            public SpriteBlendMode blendmode;
            public bool delete;
            public Vector2 position;
            public float angle;
            public float scale = 1;
            public bool applyCamera = true;
            public bool subtract;
            public Color color;
            public bool backLayer;
            public bool clamp;
            public bool shadowmetal;
            /// <summary>
            /// Allocates numvertices vertices, all white until SetVertex sets them, and registers
            /// the object in Main.particle3d.
            /// </summary>
            public Particle3D(Texture2D Texture, PrimitiveType primitive, SpriteBlendMode Blendmode, int numvertices, Color Color, bool BackLayer)
            {
                this.color = Color;
                this.texture = Texture;
                this.primitivetype = primitive;
                this.blendmode = Blendmode;
                this.backLayer = BackLayer;
                this.vertices = new VertexPositionColorTexture[numvertices];
                for (int i = 0; i < this.vertices.Count(); i++)
                {
                    this.vertices[i].Color = Color.White;
                }
                Main.particle3d.Add(this);
            }
            /// <summary>
            /// UV is given in texture pixels and divided by the texture size, so (64,32) on a
            /// 128x64 texture becomes (0.5,0.5); texture must already be set.
            /// </summary>
            public void SetVertex(int vertex, Vector3 pos, Color color, Vector2 UV)
            {
                UV.X = UV.X / texture.Width;
                UV.Y = UV.Y / texture.Height;
                this.vertices[vertex] = new VertexPositionColorTexture(pos, color, UV);
            }
            /// <summary>
            /// Maps pixel x to -1..1, with 0 giving -1 and screenwidth giving 1; at 800 wide, x 200
            /// gives 200/400-1 = -0.5.
            /// </summary>
            public static float NormalizeX(float x)
            {
                x /= Main.screenwidth / 2;
                x -= 1f;
                return x;
            }
            /// <summary>
            /// Same as NormalizeX but flipped so the top edge is +1; at 600 high, y 150 gives
            /// -(150/300-1) = 0.5.
            /// </summary>
            public static float NormalizeY(float y)
            {
                y /= Main.screenheight / 2;
                y -= 1f;
                y *= -1;
                return y;
            }
        }
        
    }
}
