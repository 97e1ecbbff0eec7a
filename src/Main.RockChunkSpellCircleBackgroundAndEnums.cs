/*
 * Draws a rock-chunk player shot and resolves its collisions, runs a cutscene shot that draws
 * spell circles, holds per-level background settings, animates two kinds of drifting background
 * effects, and declares shared enums and small data structs. RockChunkP draws each visible copy in
 * three sprite batches: inverse-colored rings, a body through Main.circuitEffect, and an additive
 * glow. Its Collision turns a deletion into an explosion, which Draw then scatters into five
 * fragments. BGLine and BGShape advance in Update and return false once their lifetime ends, and
 * both follow Main's camera movement and graphic mode. Background colors reach the shot drawing
 * through Main.bg, and HardModeDefault derives a recolored variant from a shallow copy.
 */
#region
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
#endregion


namespace kitty
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class RockChunkP : Main.PlayerShot
        {
            /// <summary>
            /// Draws up to three copies, at the looped position shifted by -1, 0 and +1 play
            /// widths, so a shot near the wrap edge also shows on the far side.
            /// </summary>
            public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D shotgraphics, Microsoft.Xna.Framework.Matrix cameraMatrix, Microsoft.Xna.Framework.Graphics.Effect effect3d)
            {
                for (int i = -1; i <= 1; i++)
                {
                    Microsoft.Xna.Framework.Vector2 drawPosition = Main.Loop(this.position);
                    drawPosition.X += (float)(Main.playwidth * i);
                    // Skips a copy lying more than 80 units outside the visible width, which is
                    // screenwidth divided by camerazoom.
                    if (drawPosition.X + 80f >= 0f && drawPosition.X - 80f <= (float)Main.screenwidth / Main.camerazoom)
                    {
                        int drawCount = 1;
                        // Seeding with shotid gives the same jitter sequence on every frame and
                        // for each wrap copy, so fragments hold still relative to each other
                        // instead of flickering.
                        System.Random random = new System.Random(this.shotid);
                        if (this.exploding)
                        {
                            drawCount = 5;
                        }
                        for (int j = 0; j < drawCount; j++)
                        {
                            float scale = 1f;
                            float drawAngle = this.angle;
                            if (this.exploding)
                            {
                                // The offset is added to drawPosition rather than reset, so each
                                // fragment is displaced from the previous one. Each step is at
                                // most 4 × size × explodepercent long: size 22 at explodepercent
                                // 0.5 allows up to 44 units.
                                drawPosition += Main.AngleToVector((float)random.NextDouble() * 3.14159274f * 2f) * (float)random.NextDouble() * 4f * this.size * this.explodepercent;
                                // Fragments shrink as the explosion proceeds, and their random
                                // tilt of up to ±(1 − explodepercent) radians settles. At
                                // explodepercent 0.25, scale is 0.75 and tilt is up to ±0.75 rad.
                                scale = 1f - this.explodepercent;
                                drawAngle += ((float)random.NextDouble() * 2f - 1f) * (1f - this.explodepercent);
                            }
                            // The tint lies between the background's two circuit colors by
                            // colorindex, and is pulled toward black while terrainfadepercent is
                            // below 1.
                            Microsoft.Xna.Framework.Graphics.Color color = Microsoft.Xna.Framework.Graphics.Color.Lerp(Main.bg.circuitcolor, Main.bg.circuitcolor2, this.colorindex);
                            if (Main.terrainfadepercent < 1f)
                            {
                                color = Microsoft.Xna.Framework.Graphics.Color.Lerp(Microsoft.Xna.Framework.Graphics.Color.Black, color, Main.terrainfadepercent);
                            }
                            // Per-channel complement of the tint, used only for the rings; for
                            // example (255, 64, 0) becomes about (0, 191, 255).
                            Microsoft.Xna.Framework.Graphics.Color inverseColor = new Microsoft.Xna.Framework.Graphics.Color(1f - (float)color.R / 255f, 1f - (float)color.G / 255f, 1f - (float)color.B / 255f);
                            Main.device.Textures[1] = Main.whitepixel;
                            Main.device.Textures[2] = Main.groundtexture[Main.bg.groundtexnum];
                            // borderanim advances by 0.1 per timer step, and the shotnum × 0.846
                            // term offsets the phase so shots with different numbers do not
                            // animate in step.
                            Main.circuitEffect.Parameters["borderanim"].SetValue((float)this.shotnum * 0.846f + (float)this.timer / 10f);
                            if (Main.bg.backgroundType == Main.BackgroundType.Shadow)
                            {
                                Main.circuitEffect.Parameters["color2"].SetValue(new Microsoft.Xna.Framework.Vector3(0f));
                            }
                            else
                            {
                                Main.circuitEffect.Parameters["color2"].SetValue(color.ToVector3());
                            }
                            spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameraMatrix);
                            // Rings are left out while exploding and under the Shadow background.
                            if (!this.exploding && Main.bg.backgroundType != Main.BackgroundType.Shadow)
                            {
                                // Rings sit 0.2 apart in ringPercent and slide outward as timer
                                // falls, starting at ((300 − timer) / 50) mod 0.2. Timer 295 gives
                                // 0.1, so rings are drawn at 0.1, 0.3, 0.5, 0.7 and 0.9. Alpha 1 −
                                // ringPercent fades each ring as it grows, and at ringPercent 1 a
                                // ring is twice the body's scale.
                                for (float ringPercent = (float)(300 - this.timer) / 50f % 0.2f; ringPercent <= 1f; ringPercent += 0.2f)
                                {
                                    spriteBatch.Draw(shotgraphics, drawPosition, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(257 + this.graphicindex * 64, 129, 62, 62)), new Microsoft.Xna.Framework.Graphics.Color(inverseColor, 1f - ringPercent), drawAngle, new Microsoft.Xna.Framework.Vector2(31f, 31f), this.size * ringPercent * 2f * scale / 22f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                                }
                            }
                            // Ending here flushes the rings before circuitEffect begins, so only
                            // the body in the next batch goes through the effect.
                            spriteBatch.End();
                            spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameraMatrix);
                            Main.circuitEffect.Begin();
                            Main.circuitEffect.CurrentTechnique.Passes[0].Begin();
                            // The body cell is 62×62, one pixel inside the 64×64 cell the glow
                            // uses, and origin 31 centers it. Scale size / 22 means a size of 22
                            // draws at native pixel size.
                            spriteBatch.Draw(shotgraphics, drawPosition, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(385 + this.graphicindex * 64, 513, 62, 62)), Microsoft.Xna.Framework.Graphics.Color.White, drawAngle, new Microsoft.Xna.Framework.Vector2(31f, 31f), this.size * scale / 22f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                            Main.circuitEffect.CurrentTechnique.Passes[0].End();
                            Main.circuitEffect.End();
                            spriteBatch.End();
                            spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameraMatrix);
                            // Glow alpha is sin(timer / 2 + shotid × 10) × 0.5 + 0.5. It pulses
                            // between 0 and 1 about every 12.6 timer steps, and shotid shifts the
                            // phase per shot.
                            spriteBatch.Draw(shotgraphics, drawPosition, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(384 + this.graphicindex * 64, 512, 64, 64)), new Microsoft.Xna.Framework.Graphics.Color(color, (float)Math.Sin((double)((float)this.timer / 2f + (float)(this.shotid * 10))) * 0.5f + 0.5f), drawAngle, new Microsoft.Xna.Framework.Vector2(32f, 32f), this.size * scale / 22f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                            spriteBatch.End();
                        }
                    }
                }
            }
            /// <summary>
            /// Ignored entirely while exploding. Enemy-side hits always reach the base; other hits
            /// reach it only when timer is below 295 or above 400.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (this.exploding)
                {
                    return;
                }
                if (isenemy || this.timer < 295 || this.timer > 400)
                {
                    base.Collision(isenemy);
                }
                // If the base marked the shot for deletion before the explosion finished, deletion
                // is cancelled and the shot switches to exploding for Draw to scatter. Once
                // explodepercent is 1, the deletion stands.
                if (this.delete && this.explodepercent < 1f)
                {
                    this.exploding = true;
                    this.delete = false;
                }
            }
        }
        /// <summary>
        /// Cutscene shot that holds the player in a shooting state, darkens the screen, draws three
        /// orbiting spell circles, and deletes itself on its 600th update.
        /// </summary>
        public class SavantCutsceneSpellCircle : Main.PlayerShot
        {
            int direction, frame;
            Texture2D spellcircles;
            public SavantCutsceneSpellCircle(Vector2 position, int direction)
            {
                // shootangle is the angle from the origin toward (direction, 0), converted to
                // degrees and truncated to an int.
                player.shootangle = (int)MathHelper.ToDegrees((float)AngleTo(Vector2.Zero, new Vector2(direction, 0)));
                spellcircles = Exgal.GetSpellTextureStatic();

                originalshottypes = new int[] { };
                
                Sound.Play("beastrumble", 1f, 0f);
                Sound.Play("beastrumble", 1f, -1);
                Init();
                frame = 0;
            }
            public override void Update()
            {
                // Requires the player to be a Savant; for any other type the as-cast yields null
                // and the assignment throws. Both values are set again on every update.
                player.shotdelay = 5;
                (player as Savant).shooting = true;
                // Alpha stays 0 until frame 120, then ramps to 1 at frame 360; frame 240 gives
                // 0.5. A black particle added each update at the screen center, offset by cameray,
                // darkens the view as the cutscene goes on.
                float alpha = MathHelper.Clamp(frame - 120, 0, 240) / 240f;
                new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 0, alpha), new Color(0, 0, 0, alpha), 0, 2, 4).draw = true;
                frame++;

                if (frame == 600) delete = true;

                // Timer is pinned to 300 before base.Update, so the base sees the same timer value
                // on every update.
                timer = 300;
                base.Update();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Color color;
                        if (i == 0) color = new Color(1.0f, 0f, 0.5f);
                        else if (i == 1) color = new Color(1.0f, 0.2f, 0f);
                        else color = new Color(1.0f, 0f, 0f);

                        // Size progress reaches 1 at frame 240; distance progress starts at frame
                        // 80 and reaches 1 at frame 320.
                        float size = (float)Math.Min(frame / 240.0, 1);
                        float dist = MathHelper.Clamp((frame - 80) / 240.0f, 0, 1);
                        float angle = frame / 60.0f;

                        // The curve maps a progress value p to sin((p + π/2) × π) / 2 + 0.5. That
                        // gives about 0.012 at p = 0, a peak of 1 near p ≈ 0.93, and about 0.988
                        // at p = 1.
                        size = (float)Math.Sin((size + MathHelper.Pi / 2) * MathHelper.Pi) / 2 + 0.5f;
                        dist = (float)Math.Sin((dist + MathHelper.Pi / 2) * MathHelper.Pi) / 2 + 0.5f;
                        size *= 0.5f;
                        dist *= 70f;

                        // After the two halvings a circle's scale tops out at 0.25, so the
                        // 510-pixel cell appears at most about 128 pixels wide; dist tops out at
                        // 70.
                        size /= 2;

                        if (size > 0)
                        {
                            // Three circles 120° apart orbit the position while angle grows by
                            // 1/60 rad per update. The orbit turns opposite to each sprite's own
                            // rotation.
                            Vector2 pos = position + AngleToVector(i * MathHelper.ToRadians(120) - angle) * dist;
                            // Two adjacent 510-pixel cells are layered additively, a tinted one
                            // and then a white one, both centered by origin 255.
                            spriteBatch.Draw(spellcircles, pos, new Rectangle?(new Rectangle(1025, 1537, 510, 510)), color, angle, Vector2.One * 255, size, SpriteEffects.None, 0f);
                            spriteBatch.Draw(spellcircles, pos, new Rectangle?(new Rectangle(1537, 1537, 510, 510)), Color.White, angle, Vector2.One * 255, size, SpriteEffects.None, 0f);
                        }
                    }
                }
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Per-level background settings (textures, scroll and distortion offsets, colors and the
        /// types chosen by the enums below), read by RockChunkP.Draw through Main.bg.
        /// </summary>
        public class Background
        {
            public int distorttexnum;
            public int groundtexnum;
            public int bgpattern1;
            public int bgpattern2;
            public int bgpatternscroll;
            public int bgpatternscrolltimer;
            public int bgeffect;
            public float bgoffsetx;
            public float bgoffsety;
            public float bgoffsetx2;
            public float bgoffsety2;
            public float bgeffectx1;
            public float bgeffecty1;
            public float bgeffectx2;
            public float bgeffecty2;
            public List<int> fgeffect;
            public List<Main.BGLine> fglines;
            public List<Main.MenuParticle> fgparticles;
            public List<Main.BGShape> fgshapes;
            public float linespeed;
            public Microsoft.Xna.Framework.Graphics.Color particlecolor;
            public Main.ShapeData bg10data;
            public Main.ShapeData[] bg11data;
            public Main.ShapeData[] bg12data;
            public Microsoft.Xna.Framework.Vector2 distortpos = Microsoft.Xna.Framework.Vector2.Zero;
            public Microsoft.Xna.Framework.Vector2 distortspeed = Microsoft.Xna.Framework.Vector2.Zero;
            public Microsoft.Xna.Framework.Vector2 distortproportion = Microsoft.Xna.Framework.Vector2.Zero;
            public Microsoft.Xna.Framework.Graphics.Texture2D backgroundtex1;
            public Microsoft.Xna.Framework.Graphics.Texture2D backgroundtex2;
            public Main.BackgroundType backgroundType;
            public Main.BackgroundCurveType bgcurve;
            public Main.ForegroundType fgtype;
            public int fgtypecolor;
            public Main.DecorationType decorationtype;
            public Microsoft.Xna.Framework.Graphics.Color bgcolor1;
            public Microsoft.Xna.Framework.Graphics.Color bgcolor2;
            public Microsoft.Xna.Framework.Graphics.Color circuitcolor;
            public Microsoft.Xna.Framework.Graphics.Color circuitcolor2;
            public Microsoft.Xna.Framework.Graphics.Color mgcolor1;
            public Microsoft.Xna.Framework.Graphics.Color mgcolor2;
            public int midgroundseed;
            public int acidcolor;
            public int editbgtexture1;
            public int editbgtexture2;
            public bool rotatedistorttexture;
            public Main.MidgroundType midgroundtype;
            public Main.LightingType lightingtype;
            public int watercolor;
            public int lavacolor;

            public Main.BackgroundCurveType BGCurve()
            {
                // An Angel background always curves flat, whatever bgcurve holds.
                if (this.backgroundType == Main.BackgroundType.Angel)
                {
                    return Main.BackgroundCurveType.Flat;
                }
                return this.bgcurve;
            }
            public Main.Background Clone()
            {
                // MemberwiseClone is shallow: numbers, colors and vectors are copied, but the
                // lists, arrays and textures are shared with the original.
                Main.Background bgrab = (Main.Background)this.MemberwiseClone();
                return bgrab;
            }
            public Main.Background HardModeDefault()
            {
                // Working on a clone leaves this background's colors unchanged, though its lists
                // and arrays stay shared with the result.
                Main.Background bgrab = this.Clone();

                // Seven colors are passed by ref with 180, so only the clone's copies change.
                Main.HardModeColor(ref bgrab.circuitcolor, 180);
                Main.HardModeColor(ref bgrab.circuitcolor2, 180);
                Main.HardModeColor(ref bgrab.bgcolor1, 180);
                Main.HardModeColor(ref bgrab.bgcolor2, 180);
                Main.HardModeColor(ref bgrab.mgcolor1, 180);
                Main.HardModeColor(ref bgrab.mgcolor2, 180);
                Main.HardModeColor(ref bgrab.particlecolor, 180);

                return bgrab;
            }
        }
        /// <summary>
        /// Background streak that grows from a point to 100 units long and then travels at full
        /// length until its lifetime runs out.
        /// </summary>
        public class BGLine
        {
            private const float maxlength = 100f;
            private Microsoft.Xna.Framework.Vector2 position;
            private Microsoft.Xna.Framework.Vector2 position2;
            private Microsoft.Xna.Framework.Vector2 speed;
            private Microsoft.Xna.Framework.Graphics.Color color;
            private float angle;
            private float length;
            private float speedscalar;
            private bool followcamera;
            private int frame;
            public BGLine(Microsoft.Xna.Framework.Vector2 newposition, Microsoft.Xna.Framework.Vector2 newspeed, Microsoft.Xna.Framework.Graphics.Color newcolor, bool followCamera)
            {
                this.followcamera = followCamera;
                this.speed = newspeed;
                // speedscalar is the square root of Main.DistanceSq from the origin to speed, and
                // Update adds it to the length.
                this.speedscalar = (float)Math.Sqrt((double)Main.DistanceSq(Microsoft.Xna.Framework.Vector2.Zero, this.speed));
                this.color = newcolor;
                this.position = newposition;
                this.position2 = newposition;
                // The line is drawn from a vertical 3×128 strip hung from its top-center origin,
                // so the speed direction from AngleTo is turned by -90 degrees.
                this.angle = Main.AngleTo(Microsoft.Xna.Framework.Vector2.Zero, this.speed) + Microsoft.Xna.Framework.MathHelper.ToRadians(-90f);
            }
            public bool Update()
            {
                this.frame++;
                if (this.followcamera)
                {
                    // Following the camera moves the line by half the camera's movement.
                    this.position.X += Main.cameramove / 2f;
                    this.position.Y += Main.cameramovey / 2f;
                }
                // The start point stays put while the length grows; once the length passes 100 it
                // is clamped and the line moves by speed instead. With speedscalar 30, lengths go
                // 30, 60, 90, then 120 is clamped to 100 and movement begins.
                this.length += this.speedscalar;
                if (this.length > 100f)
                {
                    this.position += this.speed;
                    this.position2 += this.speed;
                    this.length = 100f;
                }
                // Lifetime in updates is (screenwidth + 100) / |speed.Y − speed.X|. Screenwidth
                // 800 and speed (−4, 4) give 900 / 8 = 112.5, so Update returns false from frame
                // 113. Equal components divide by zero, which gives float infinity, so that line
                // never expires.
                return !((float)this.frame > ((float)Main.screenwidth + 100f) / (float)Math.Abs(this.speed.Y - this.speed.X));
            }
            public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D texture)
            {
                if (Main.GetGraphicMode() == Main.GraphicMode.Simple)
                {
                    spriteBatch.Draw(texture, this.position, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 128, 3, 128)), new Microsoft.Xna.Framework.Graphics.Color(this.color, this.color.A / 512f), this.angle, new Microsoft.Xna.Framework.Vector2(1.5f, 0f), new Microsoft.Xna.Framework.Vector2(0.75f, this.length / 128f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    return;
                }
                spriteBatch.Draw(texture, this.position, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 128, 3, 128)), this.color, this.angle, new Microsoft.Xna.Framework.Vector2(1.5f, 0f), new Microsoft.Xna.Framework.Vector2(0.75f, this.length / 128f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            }
        }
        /// <summary>
        /// Background polygon that grows from size1 to size2, turns by angle2 and fades in and out
        /// over a set number of updates.
        /// </summary>
        public class BGShape
        {
            private Microsoft.Xna.Framework.Vector2 position;
            private Microsoft.Xna.Framework.Vector2 speed;
            private Microsoft.Xna.Framework.Graphics.Color color;
            private float angle;
            private float angle2;
            private int sides;
            private float size1;
            private float size2;
            private float percentage;
            private float percentadd;
            private float sidelen;
            private float radius;
            private float drawangle;
            public BGShape(Microsoft.Xna.Framework.Vector2 newposition, Microsoft.Xna.Framework.Vector2 newspeed, Microsoft.Xna.Framework.Graphics.Color newcolor, float newangle, float angvel, float nsize1, float nsize2, int frames, int newsides)
            {
                this.speed = newspeed;
                this.sides = newsides;
                this.color = newcolor;
                this.size1 = nsize1;
                this.size2 = nsize2;
                this.position = newposition;
                this.angle = newangle;
                this.angle2 = angvel;
                // The shape lives for frames updates; frames 60 gives a step of about 0.0167.
                this.percentadd = 1f / (float)frames;
            }
            public bool Update()
            {
                this.position += this.speed;
                this.position.X += Main.cameramove / 2f;
                this.position.Y += Main.cameramovey / 2f;
                this.radius = this.size1 + (this.size2 - this.size1) * this.percentage;
                // sidelen = 2r tan(π / sides) is the side of a regular polygon whose inscribed
                // circle has radius r: a square with r 10 gives 20, a hexagon about 11.55.
                this.sidelen = 2f * this.radius * (float)System.Math.Tan(3.1415926535897931 / (double)this.sides);
                // Alpha follows sin(π × percentage) × 255, so it is 0 at birth, 255 halfway and
                // falls back toward 0. It is computed before percentage advances.
                this.color.A = (byte)(System.Math.Sin((double)this.percentage * 3.1415926535897931) * 255.0);
                this.percentage += this.percentadd;
                return this.percentage < 1f;
            }
            public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D texture)
            {
                // angle2 is the total rotation, spread over the shape's lifetime.
                this.drawangle = this.angle + this.angle2 * this.percentage;
                int copy = 0;
                // Two passes: the second draws the shape again one screen width to the right.
                while (copy < 2)
                {
                    for (int i = 0; i < this.sides; i++)
                    {
                        if (Main.GetGraphicMode() == Main.GraphicMode.Simple)
                        {
                            // Origin X 1.5 − 2r with X scale 0.5 places the strip's center r
                            // screen units from position, and origin Y 64 centers the strip along
                            // its length. Y scale sidelen / 128 stretches the strip to one side's
                            // length.
                            spriteBatch.Draw(texture, this.position + new Microsoft.Xna.Framework.Vector2((float)(Main.screenwidth * copy), 0f), new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 128, 3, 128)), new Microsoft.Xna.Framework.Graphics.Color(this.color, this.color.A / 512f), this.drawangle, new Microsoft.Xna.Framework.Vector2(1.5f - this.radius * 2f, 64f), new Microsoft.Xna.Framework.Vector2(0.5f, this.sidelen / 128f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                        }
                        else
                        {
                            spriteBatch.Draw(texture, this.position + new Microsoft.Xna.Framework.Vector2((float)(Main.screenwidth * copy), 0f), new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 128, 3, 128)), this.color, this.drawangle, new Microsoft.Xna.Framework.Vector2(1.5f - this.radius * 2f, 64f), new Microsoft.Xna.Framework.Vector2(0.5f, this.sidelen / 128f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                        }
                        // Turning by 2π / sides before each side places the sides around the
                        // center as a closed polygon.
                        this.drawangle += (float)(6.2831853071795862 / (double)this.sides);
                    }
                    copy++;
                }
            }
        }
        public enum BackgroundCurveType: int
        {
            Curve = 0, 
            /// <summary>
            /// Flat is what BGCurve returns for the Angel background.
            /// </summary>
            Flat = 1, 
            Reverse = 2, 
            Planet = 3, 
            Double = 4
        }
        public enum BackgroundType : int
        {
            Normal = 0, 
            Demon = 1, 
            Sky = 2, 
            Shadow = 3, 
            Angel = 4
        }
        public enum CameraFocusType : int
        {
            Normal, 
            Top, 
            Bottom
        }
        /// <summary>
        /// Catvert subtypes, for Types.Catvert.
        /// </summary>
        public enum CatvertTypes : int
        {
            Droop
        }
        public enum ContrastMode : int
        {
            Low, 
            Medium, 
            High
        }
        public enum DamageRet : int
        {
            Miss, 
            HitPartial, 
            HitFull
        }
        public enum DecorationType : int
        {
            None = 0, 
            Grass = 1, 
            Flowers = 2, 
            Bones = 3, 
            DeadGrass = 4
        }
        enum EditType : int
        {
            Terrain, 
            Enemies, 
            Features, 
            Weather, 
            Info
        }
        /// <summary>
        /// Enemy kinds of the hard-mode delta table. No enemy in this game is one of them (SpawnAuto
        /// knows types 0 to 65), so they are numbered after the last type and match none.
        /// </summary>
        public enum EnemyType : int
        {
            /// <summary>
            /// Values run 66 to 81 and overlap those of Types (66 to 73), so the same integer names
            /// different kinds in the two enums.
            /// </summary>
            FairyZako = 66,
            RoyalKnightZako,
            FairyAdv,
            Enkidu,
            HeavenZako,
            HeavenBird,
            HeavenFish,
            HeavenAdv2,
            HeavenAdv,
            Nocturne,
            TemperedAngel,
            DevilFlower,
            HighOrc,
            Elf,
            SaberMan,
            RallalogueCarala
        }
        public enum ForegroundType : int
        {
            Metal, 
            Noise, 
            CaveDark, 
            Cave, 
            Brick, 
            Circuit,
            Normal,
            Circle,
            Solid
        }
        public enum GameMode : int
        {
            /// <summary>
            /// Implicit values 0 to 18 in declaration order; inserting a member renumbers every
            /// later one.
            /// </summary>
            Blank, 
            MainMenu, 
            Endless, 
            Debug, 
            Training, 
            Mission, 
            MissionTest, 
            Gallery, 
            Screenshots, 
            EnemyInfo, 
            ReplayMenu, 
            Replay, 
            Ending, 
            SoundTest, 
            AskBoki,
            Startup,
            Exiting,
            Null,
            Story
        }
        public enum GraphicMode : int
        {
            Ugly, 
            /// <summary>
            /// Simple mode makes BGLine and BGShape draw at half their stored alpha.
            /// </summary>
            Simple,
            Shiny, 
            Auto
        }
        public enum LightingType
        {
            Normal, 
            Medium, 
            Dark, 
            DarkAtBottom
        }
        public struct MgData
        {
            public short x;
            public short y;
            public short type;
            public short layer;
            public bool invertcolor;
            public bool hasHighlight;
            public short neighbors;
        }
        public enum MidgroundType
        {
            None, 
            HexagonOneColor, 
            HexagonTwoColor, 
            Pillar, 
            BrickOneColor, 
            BrickTwoColor,
            Waterfall
        }
        public enum ParticleSpType : int
        {
            Lightning, 
            Laser, 
            Fire, 
            Water, 
            Wind, 
            PlasmaWind,
            Normal,
            Plasma,
            ExchikkaliburSmoke,
            ExchikkaliburSmokeDark,
            Earth
        }
        /// <summary>
        /// Cells of the particle sheet (a Particle's graphic), for the particles named by kind.
        /// </summary>
        public enum ParticleType : int
        {
            Smoke = 0,
            Distortion = 1,
            AstralShrink = 2,
            UnderpartBee = 3,
            /// <summary>
            /// No member has the value 4; Pow is 5.
            /// </summary>
            Pow = 5
        }
        public struct ShapeData
        {
            public Microsoft.Xna.Framework.Vector2 position;
            public float shape;
            public float sizes1;
            public float sizes2;
            public float sizef1;
            public float sizef2;
            public Microsoft.Xna.Framework.Vector2 speed;
            public float angleadd;
            public float angle;
            public float time;
            public int frequency;
        }
        public enum TerrainType : int
        {
            Normal, 
            Volcano, 
            Factory, 
            Sky, 
            Space, 
            Forest, 
            Cave, 
            Desert, 
            Ocean, 
            Random
        }
        /// <summary>
        /// Special shot types beside the numbered ones (-1 to -7), numbered below them so that
        /// none stands for another kind.
        /// </summary>
        public enum ShotType : int
        {
            /// <summary>
            /// Explicit values fall from −8 to −14 in declaration order.
            /// </summary>
            allenemies = -8,
            willa = -9,
            kitty3 = -10,
            invincible = -11,
            LilYolky = -12,
            Meteor = -13,
            GBCWChain = -14
        }
        public enum TimeStepSetting : int
        {
            Fixed, 
            Variable
        }
        /// <summary>
        /// Enemy kinds that the mission start screen sets apart. No enemy in this game is one of
        /// them (SpawnAuto knows types 0 to 65), so they are numbered after the last type.
        /// </summary>
        public enum Types : int
        {
            MechGhost = 66,
            Hirecopter,
            Hedron,
            HangGlidingKitty,
            Pterro,
            DemoCrystal,
            Ony,
            Catvert
        }
        public enum VSyncSetting : int
        {
            Auto, 
            On, 
            Off
        }
        public enum WeatherEffect : int
        {
            Rain, 
            Thunder, 
            Wind, 
            Tornado, 
            Sunny, 
            Clouds, 
            Sandstorm, 
            AcidRain, 
            Meteors, 
            Timeshift, 
            Portals, 
            Snow, 
            IonClouds, 
            Leaves, 
            Manashift, 
            LowGravity, 
            Desert, 
            Rainbow, 
            /// <summary>
            /// Null is a real member with value 18, separate from None.
            /// </summary>
            Null, 
            Blizzard,
            Storm,
            Shinyweather,
            HarderStill,
            Melee,
            SlidingBlocks,
            Warmwind,
            HarderMove,
            BlurryVision,
            Upsidedown,
            HarderLowGravity,
            GhostBusters,
            EnemyProjectileEnforcer,
            SuperSlow,
            SloCom,
            DestructiveBunnies,
            BeMyValentine,
            /// <summary>
            /// None is −1, outside the 0 to 35 range of the members above, which take implicit
            /// values in order.
            /// </summary>
            None = -1
        }
    }
}
