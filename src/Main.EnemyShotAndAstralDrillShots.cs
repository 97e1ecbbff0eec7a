/*
 * Draws and times the astral drill's effects and defines the shared enemy-shot base class together
 * with two astral shots built on it. Shots put themselves into Main.enemyshots. Update then moves
 * each one by speed and acceleration, tracks water entry and exit, and tests hits through Main's
 * radius collision helpers. Reflection reverses a shot's motion, hands it to the player and plays
 * freeze, shake and particle feedback scaled by reflectdamage. Drawing goes through
 * DrawBasicLooped, which repeats a sprite across the horizontal seam outside Mission mode.
 * AstralMagmaBall and AstralWater use the same isPlayerControlled switch to decide whether they
 * hit enemies or the player.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using System.Runtime.CompilerServices;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class AstralDrill : Main.PlayerShot
		{
			/// <summary>
			/// Frame count used two ways: it is copied into window.drilldelay on a hit against a
			/// living target, and in Draw it is the divisor that widens the spiral of the first
			/// shot from 0 to full width as frame climbs to it.
			/// </summary>
			public static int Delay = 8;
			/// <summary>
			/// Emits one frame of magma-ball visuals at position: ten fire sparks drawn inward
			/// toward the centre plus one central flare. Callers invoke it every update with a
			/// shrinking power to animate the ball.
			/// </summary>
			public static void MagmaBall(float power, int powerlevel, Vector2 position)
			{
                // Seeded with 0 on every call, so the ten sparks get the same base angles and rate
                // multipliers each frame. Frame-to-frame motion comes only from the totalframes
                // term.
                Random random = new Random(0);
                for (int i = 0; i < 10; i = i + 1)
                {
                    // The totalframes term turns the angle slowly over time: with a multiplier of
                    // 2000 the angle advances about 2000/65535 ≈ 0.03 radians per frame, and with
                    // 6000 about 0.09.
                    float particleAngle = (float)random.NextDouble() * 3.1415927f * 2f + (float)(Main.totalframes % 65535UL) / 65535f * (float)random.Next(2000, 6000);
                    float wave = (float)random.NextDouble() * 3.1415927f * 2f + (float)(Main.totalframes % 65535UL) / 65535f * (float)random.Next(2000, 6000);
                    // After the sine, wave lies in [-1, 1]. It sets the signed radial distance
                    // below and the stretch of the spark, so sparks near the centre are short and
                    // sparks at the rim are long.
                    wave = (float)Math.Sin((double)wave);
                    Main.ParticleSp spark = new Main.ParticleSp(Main.ParticleSpType.Fire);
                    // Up to 140 px from the centre at power 1, on either side of the centre
                    // depending on the sign of wave.
                    spark.position = position + Main.AngleToVector(particleAngle) * 140f * wave * power;
                    spark.scale = new Vector2(1f, Math.Abs(wave) * 3f) * 0.7f * power;
                    spark.angle = Main.AngleTo(position, spark.position);
                    spark.deletetime = 3;
                    // Points the spark back at the centre. Dividing by 60 (deletetime 3 times 20)
                    // moves it 1/60 of the gap per frame, so it covers about a twentieth of the
                    // way before it expires.
                    spark.speed = (position - spark.position) / (float)(spark.deletetime * 20);
                    // Power levels pick the sprite row: above 1 shifts down 192 px, exactly 1
                    // shifts 272 px, and 0 or less keeps the base row. The same mapping is used
                    // for the core and in AstralMagmaBall.
                    if (powerlevel > 1)
                    {
                        spark.graphics.Y += 192;
                    }
                    else if (powerlevel > 0)
                    {
                        spark.graphics.Y += 272;
                    }
                }
                Main.ParticleSp core = new Main.ParticleSp(Main.ParticleSpType.Fire);
                core.position = position;
                core.speed = Vector2.Zero;
                core.scale = Vector2.One * power * 7f;
                core.deletetime = 8;
                // X shrinks to zero over the 8 frames while Y grows by the same amount. At power 1
                // the scale starts at (7, 7) and changes by (-0.875, +0.875) each frame.
                core.scaleadd.X = -core.scale.X / (float)core.deletetime;
                core.scaleadd.Y = -core.scaleadd.X;
                core.angle = Main.RandAngle();
                if (powerlevel > 1)
                {
                    core.graphics.Y += 192;
                    // Returning here only skips the powerlevel-1 check below. Nothing follows it.
                    return;
                }
                if (powerlevel > 0)
                {
                    core.graphics.Y += 272;
                }
			}
            /// <summary>
            /// Per-particle data for the drill's helix. time places the particle along the drill
            /// axis: 0 puts it 96 px ahead of the centre, 0.5 at the centre and 1 at 96 px behind.
            /// offset shifts its phase, and color is its base tint.
            /// </summary>
            private struct DrillParticle
            {
                public float time;
                public float offset;
                public Color color;
            }
            /// <summary>
            /// Draws the drill as two strands of particles around the shot's centre, rotated to the
            /// shot's angle. Each on-screen copy gets its own SpriteBatch Begin/End pair, sorted
            /// front to back so the layer depth values order the sprites.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                for (int side = -1; side <= 1; side = side + 1)
                {
                    // Outside Mission mode the play field wraps, so copies one playwidth to the
                    // left and right are also drawn. Mission mode draws only the centre copy.
                    if (side == 0 || Main.gamemode != Main.GameMode.Mission)
                    {
                        Vector2 center = Main.Loop(this.position);
                        center.X += (float)Main.playwidth * (float)side;
                        float percent = this.Percent();
                        // Skips a copy whose 90 px reach lies wholly outside the visible width,
                        // where visible width is the screen width divided by camera zoom.
                        if (center.X + 90f >= 0f && center.X - 90f <= (float)Main.screenwidth / Main.camerazoom)
                        {
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None, cameraMatrix);
                            for (int i = 0; i < this.particles.Count<Main.AstralDrill.DrillParticle>(); i = i + 1)
                            {
                                // Phase of the front strand in radians. It advances with time, so
                                // each particle winds around the axis as it travels.
                                float wave = (this.particles[i].time + this.particles[i].offset / 2f) * 3.1415927f * 2f;
                                // Example with offset 0 and time 0.25: wave is π/2, so the point
                                // is (0.5 × 64, 1 × 0.25 × 64) × 1.5 = (48, 24). The sideways
                                // swing grows with time.
                                Vector2 front = new Vector2((1f - this.particles[i].time * 2f) * 64f, (float)Math.Sin((double)wave) * this.particles[i].time * 64f) * 1.5f;
                                // For the first shot, the sideways spread is scaled by frame /
                                // Delay. With Delay 8 and frame 4 the helix is half width.
                                if (this.shotnum == 1)
                                {
                                    front.Y *= (float)this.frame / (float)Delay;
                                }
                                front = center + Main.RotateVectorAroundPoint(front, Vector2.Zero, this.angle);
                                // The back strand uses only the fixed offset for its sideways
                                // position, so it does not wind over time. Its amplitude is 30
                                // rather than 64.
                                Vector2 back = new Vector2((1f - this.particles[i].time * 2f) * 64f, (float)Math.Cos((double)(this.particles[i].offset * 3.1415927f * 2f)) * this.particles[i].time * 30f) * 1.5f;
                                if (this.shotnum == 1)
                                {
                                    back.Y *= (float)this.frame / (float)Delay;
                                }
                                back = center + Main.RotateVectorAroundPoint(back, Vector2.Zero, this.angle);
                                Rectangle source = new Rectangle(641, 257, 62, 62);
                                // The 128 px lower row of the sheet is used when the drill is
                                // powered, or during the ArikanD cutscene.
                                if (this.powerlevel > 0 || Main.CutsceneMaster is Main.ArikanD)
                                {
                                    source.Y += 128;
                                }
                                Color color = this.particles[i].color;
                                if (!(Main.CutsceneMaster is Main.ArikanD))
                                {
                                    color = Color.Lerp(color, Color.White, this.GetPower());
                                    // Greys the particle when the player has no astral power for
                                    // this drill type (DrillType is the index). It also greys it
                                    // when current power is zero, except for an FD drill whose
                                    // window has a positive drilldirection.
                                    if (this.player != null && (this.player.astralpower[(int)this.d] == 0f || (this.GetPower() == 0f && (this.d != Main.AstralDrill.DrillType.FD || this.window.drilldirection <= 0))))
                                    {
                                        color = Color.Gray;
                                    }
                                }
                                // Layer 0 draws the tinted sprite from the chosen row. Afterward
                                // color and source switch to a translucent white overlay from row
                                // 321, so layer 1 draws that highlight over the same spots.
                                for (int layer = 0; layer < 2; layer = layer + 1)
                                {
                                    float scale = Main.TriangleWaveSin(this.particles[i].time * 3.1415927f) * (0.9f + this.GetPower() * 0.8f);
                                    // The front strand's depth swings between 0.1 and 0.9 with
                                    // cos(wave), while the back strand stays at 0 or 0.01. Adding
                                    // 0.01 per layer sorts each overlay after its base sprite. The
                                    // origin of 31 centres the 62 px cell.
                                    spriteBatch.Draw(Main.particlegraphics, front, new Rectangle?(source), color, this.angle + 1.5707964f, Vector2.One * 31f, scale, SpriteEffects.None, 0.5f + (float)Math.Cos((double)wave) * 0.4f + 0.01f * (float)layer);
                                    spriteBatch.Draw(Main.particlegraphics, back, new Rectangle?(source), color, this.angle + 1.5707964f, Vector2.One * 31f, scale, SpriteEffects.None, 0.01f * (float)layer);
                                    color = new Color(255, 255, 255, 200);
                                    source.Y = 321;
                                }
                            }
                            spriteBatch.End();
                        }
                    }
                }
            }
            /// <summary>
            /// Hit feedback when the drill touches an enemy; other collisions do nothing here.
            /// Everything is anchored 64 px ahead of the shot along its heading.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (isenemy)
                {
                    Main.FreezeForFrames(1);
                    if (this.window != null && Main.collidedid != null && !Main.collidedid.dead)
                    {
                        // Sets the window's drill delay only when the collided target still exists
                        // and is not dead.
                        this.window.drilldelay = Delay;
                    }
                    Vector2 direction = Main.AngleToVector(this.angle);
                    this.pitchoverride = 1f;
                    // pitchoverride is set to 1 before GetPitch is read, and the sound plays at
                    // GetPitch() minus 1.
                    Sound.Play("drillstart", 0.3f, this.GetPitch() - 1f);
                    if (Main.collidedid != null && !(Main.collidedid is Main.ArikanD))
                    {
                        // Pushes the target away from a point 48 px ahead of the drill with
                        // strength 3. ArikanD targets get no knockback.
                        Main.collidedid.knockback = Main.AngleToVector(Main.AngleTo(Main.collidedid.position, this.position + direction * 48f)) * 3f;
                    }
                    float particleAngle = Main.RandAngle();
                    particleAngle += 1.5707964f;
                    new Main.Particle(this.position + direction * 64f, Main.AngleToVector(particleAngle) * 10f, 4, 10f, 10f, Color.White, Color.White, 0f, 10, new Vector2(1f, 0.02f), new Vector2(1f, 0f), particleAngle);
                    for (int i = 0; i < 4; i = i + 1)
                    {
                        // Aims each spark within 60 degrees times RandUnit() of straight backward
                        // from the drill's heading, so the sparks spray back toward the shooter's
                        // side.
                        particleAngle = this.angle + MathHelper.ToRadians(180f + Main.RandUnit() * 60f);
                        Color color = Color.White;
                        new Main.Particle(this.position + direction * 64f, Main.AngleToVector(particleAngle) * 7f, 5, 1f, 2f, new Color(color.R, color.B, color.G), Color.White, 0f, 20, new Vector2(1f, 0.5f), new Vector2(1f, 0f), particleAngle);
                    }
                    for (int i = 0; i < 2; i = i + 1)
                    {
                        particleAngle = this.angle + MathHelper.ToRadians(180f + Main.RandUnit() * 60f);
                        Color color = Color.White;
                        // The last two sparks take a random fully saturated hue and are flagged as
                        // hit effects.
                        color = Main.HSV((float)Main.rand.NextDouble(), 1f, 1f, 1f);
                        new Main.Particle(this.position + direction * 64f, Main.AngleToVector(particleAngle) * 7f, 5, 1f, 2f, new Color(color.R, color.B, color.G), Color.White, 0f, 20, new Vector2(1f, 0.5f), new Vector2(1f, 0f), particleAngle).isHitEffect = true;
                    }
                }
            }
            /// <summary>
            /// Colour for a numbered slot: 0 green, 1 aqua, 2 magenta, 3 orange. Any other value,
            /// including negatives, gives red.
            /// </summary>
            public static Color GetColor(int num)
            {
                if (num == 0)
                {
                    return new Color(0, 255, 0);
                }
                if (num == 1)
                {
                    return Color.Aqua;
                }
                if (num == 2)
                {
                    return new Color(255, 0, 255);
                }
                if (num == 3)
                {
                    return new Color(255, 128, 0);
                }
                return new Color(255, 0, 0);
            }
            /// <summary>
            /// The order matters because the value is cast to int to index player.astralpower.
            /// </summary>
            public enum DrillType
            {
                U,
                FU,
                F,
                FD,
                D
            }
            /// <summary>
            /// None takes slot 0, so every shared name sits one higher than in DrillType. For
            /// example, DrillTypeOverride.U is 1 while DrillType.U is 0, and the two cannot be cast
            /// straight across.
            /// </summary>
            public enum DrillTypeOverride
            {
                None,
                U,
                FU,
                F,
                FD,
                D,
                ShotFU,
                ShotF,
                ShotFD,
                DrillFU,
                DrillF,
                DrillFD
            }
		}
        /// <summary>
        /// Base class for hostile projectiles. By default it moves linearly with acceleration,
        /// deletes itself on shield contact or going off screen, and can be reflected into a
        /// player-controlled shot.
        /// </summary>
        public class EnemyShot
        {
            /// <summary>
            /// Static, so a single value is shared by every shot.
            /// </summary>
            public static bool lastshotreflected;
            public bool reflectable = true;
            /// <summary>
            /// Sets the strength of the reflect feedback in ReflectEffect: freeze length, shake
            /// strength and distortion.
            /// </summary>
            public int reflectdamage = 20;
            public bool unbreakable;
            public int collisionradius = 24;
            public bool isPlayerControlled;
            public bool wasReflected;
            public bool piercing;
            public Vector2 position;
            public Vector2 positionabsolute;
            public Vector2 positionabsolutelastframe;
            public Vector2 speed;
            public Vector2 acceleration = Vector2.Zero;
            public bool delete;
            public int shotid;
            public bool wraparound = true;
            public bool piercebarriers;
            public bool underwater;
            public bool noupdate;
            public bool timeslowimmune;
            /// <summary>
            /// Damage types passed on when the shot acts for the player. ReflectStraight replaces
            /// this with the array supplied by the reflector.
            /// </summary>
            public int[] shottypes = new int[0];
            public int barrierpierceframes = 1;
            public int radius = 10;
            public bool makesplashes = true;
            public bool nopiercewater;
            public Enemy owner;
            public bool drawOnBottomLayer;
            /// <summary>
            /// Registration for subclasses that use it: takes a new id, joins Main.enemyshots, and
            /// records the starting water state. No splash is made, so a shot spawned in water does
            /// not splash.
            /// </summary>
            public virtual void Init()
            {
                this.shottypes = new int[0];
                this.shotid = Main.NewShotID();
                Main.enemyshots.Add(this);
                this.UnderwaterCheck(false);
            }
            public virtual void Update()
            {
                // Position moves before acceleration is added, so a new acceleration first affects
                // position on the following update.
                this.position += this.speed;
                this.speed += this.acceleration;
                // Splashes on water crossings only when makesplashes is set. nopiercewater may
                // mark the shot for deletion here.
                this.UnderwaterCheck(this.makesplashes);
            }
            public virtual void PlayerInit(Vector2 newposition, float newangle, int subtype)
            {
            }
            /// <summary>
            /// Default reaction to a shield is to mark the shot for deletion. Overrides can do
            /// something else.
            /// </summary>
            public virtual void ShieldCollision()
            {
                this.delete = true;
            }
            public virtual void Delete()
            {
            }
            public virtual void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }
            public virtual void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
            }
            public virtual void DrawTrail(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 positionadd)
            {
            }
            public void DrawBasic(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle sourcerect, float rotation, Vector2 scale, Color color)
            {
                // Origin is half the source size by integer division, so an odd 63 px width
                // centres at 31.
                spriteBatch.Draw(texture, position, new Rectangle?(sourcerect), color, rotation, new Vector2((float)(sourcerect.Width / 2), (float)(sourcerect.Height / 2)), scale, SpriteEffects.None, 0f);
            }
            public void DrawBasicLooped(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle sourcerect, float rotation, Vector2 scale, Color color)
            {
                this.DrawBasicLooped(spriteBatch, texture, position, sourcerect, rotation, scale, color, SpriteEffects.None, new Vector2((float)(sourcerect.Width / 2), (float)(sourcerect.Height / 2)));
            }
            public void DrawBasicLooped(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle sourcerect, float rotation, Vector2 scale, Color color, SpriteEffects spriteEffects)
            {
                this.DrawBasicLooped(spriteBatch, texture, position, sourcerect, rotation, scale, color, spriteEffects, new Vector2((float)(sourcerect.Width / 2), (float)(sourcerect.Height / 2)));
            }
            /// <summary>
            /// Draws the sprite at its wrapped position. Outside Mission mode it also draws a copy
            /// shifted one playwidth across when the sprite may reach past either edge.
            /// </summary>
            public void DrawBasicLooped(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle sourcerect, float rotation, Vector2 scale, Color color, SpriteEffects spriteEffects, Vector2 origin)
            {
                position = Main.Loop(position);
                // Uses the full scaled width or height, whichever is larger, as the margin. This
                // errs toward drawing an extra copy.
                float extent = (float)Math.Max(sourcerect.Width * scale.X, sourcerect.Height * scale.Y);
                spriteBatch.Draw(texture, position, new Rectangle?(sourcerect), color, rotation, origin, scale, spriteEffects, 0f);
                if (Main.gamemode != GameMode.Mission)
                {
                    // Example with playwidth 1000, X 990 and extent 40: the sprite may cross the
                    // right edge, so a second copy is drawn at X -10.
                    if (position.X + extent > (float)Main.playwidth)
                    {
                        spriteBatch.Draw(texture, position + new Vector2((float)(-(float)Main.playwidth), 0f), new Rectangle?(sourcerect), color, rotation, origin, scale, spriteEffects, 0f);
                    }
                    if (position.X - extent < 0f)
                    {
                        spriteBatch.Draw(texture, position + new Vector2((float)Main.playwidth, 0f), new Rectangle?(sourcerect), color, rotation, origin, scale, spriteEffects, 0f);
                    }
                }
            }
			/// <summary>
			/// Same draw as DrawBasic: centred origin and depth 0, without wrapping.
			/// </summary>
			public void DrawBasicTrail(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle sourcerect, float rotation, Vector2 scale, Color color)
			{
				spriteBatch.Draw(texture, position, new Rectangle?(sourcerect), color, rotation, new Vector2((float)(sourcerect.Width / 2), (float)(sourcerect.Height / 2)), scale, SpriteEffects.None, 0f);
			}
			/// <summary>
			/// Acts only on transitions between air and water, tracked by the underwater flag. A
			/// shot that stays on one side does nothing.
			/// </summary>
			public void UnderwaterCheck(bool splash)
			{
                if (Main.IsUnderWater(this.position))
                {
                    if (!this.underwater)
                    {
                        if (splash)
                        {
                            // Entering water passes false to WaterSplash and leaving passes true.
                            // Both use the shot's X.
                            Main.WaterSplash(this.position.X, 0.5f, false);
                        }
                        this.underwater = true;
                        // A shot with nopiercewater is marked for deletion the moment it crosses
                        // the surface in either direction.
                        if (this.nopiercewater)
                        {
                            this.delete = true;
                            return;
                        }
                    }
                }
                else if (this.underwater)
                {
                    if (splash)
                    {
                        Main.WaterSplash(this.position.X, 0.5f, true);
                    }
                    this.underwater = false;
                    if (this.nopiercewater)
                    {
                        this.delete = true;
                    }
                }
			}
			/// <summary>
			/// Default reflection ignores reflectpoint and sends the shot straight back. Subclasses
			/// can override it to use the point.
			/// </summary>
			public virtual void Reflect(int[] newshottype, Vector2 reflectpoint)
			{
                this.wasReflected = true;
                this.ReflectStraight(newshottype);
			}
            public void ReflectStraight(int[] newshottype)
            {
                this.wasReflected = true;
                new Main.ParticleGuard(this.position + Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 5f, 1f, Main.ParticleGuard.PType.Reflect);
                Sound.Play("reflect", 0.9f, 0.75f, true, this.position);
                this.isPlayerControlled = true;
                // Negating both speed and acceleration makes the shot retrace its path in reverse,
                // curve included.
                this.speed = -this.speed;
                this.acceleration = -this.acceleration;
                // Stores the given array itself, not a copy.
                this.shottypes = newshottype;
                this.ReflectEffect();
            }
            /// <summary>
            /// Feedback scaled by reflectdamage. At the default 20 it freezes 2 frames, strength is
            /// 0.5 and the shake amount is 2.5.
            /// </summary>
            private void ReflectEffect()
            {
                if (this.reflectdamage >= 30)
                {
                    Main.FreezeForFrames(5);
                }
                else if (this.reflectdamage >= 20)
                {
                    Main.FreezeForFrames(2);
                }
                // Read after speed has been negated, so the distortion points along the new
                // heading.
                float angle = Main.AngleTo(Vector2.Zero, this.speed);
                float strength = (float)this.reflectdamage / 40f;
                // The shake uses strength before the cap, so damage above 40 still shakes harder.
                // The particles below use the value capped at 1.
                Main.ShakeScreen(15, strength * 5f);
                strength = Math.Min(strength, 1f);
                // The distortion ring appears only from 15 damage upward.
                if (this.reflectdamage >= 15)
                {
                    Main.Particle distortion = new Main.Particle(this.position, Vector2.Zero, 3, 0f, 10f * strength, Main.GetDistortionColor(angle, strength), Color.TransparentBlack, 1f, 15, 7);
                    distortion.isHitEffect = true;
                    distortion.draw = true;
                }
                // Three flashes with lifetimes 10, 15 and 20 overlap, so the glow fades out in
                // steps.
                for (int i = 0; i < 3; i = i + 1)
                {
                    Main.Particle flash = new Main.Particle(this.position, Vector2.Zero, -1, 0f, 4f * strength, Color.Yellow, Color.TransparentWhite, 0f, 10 + i * 5);
                    flash.rect = new Rectangle(961, 385, 62, 62);
                    flash.colorbias = 0.3f;
                    flash.draw = true;
                    flash.isHitEffect = true;
                }
            }
			public virtual void OnOffScreenDelete()
			{
				this.delete = true;
			}
            /// <summary>
            /// Runs amount rounds. Each round calls DestroyTerrainCircle near the shot and releases
            /// one rising bubble.
            /// </summary>
            public void CreatePlatformOnWater(int amount, float radius, int size)
            {
                for (int i = 0; i < amount; i = i + 1)
                {
                    Vector2 offset = Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * radius;
                    // Offsets are flattened to 0.3 height and then scaled by 7. With radius 10,
                    // circles land up to 70 px to the side but only 21 px up or down.
                    offset.Y *= 0.3f;
                    // Circle size is drawn from size/2 up to size - 1, because Random.Next
                    // excludes its upper bound.
                    Main.DestroyTerrainCircle(this.position + offset * 7f, Main.rand.Next(size / 2, size), 0f, 0, true);
                    offset = Main.AngleToVector(Main.RandAngle()) * Main.RandUnit();
                    Main.Particle bubble = new Main.Particle(this.position, offset, 2, 1f + (float)Main.rand.NextDouble(), (float)Main.rand.NextDouble(), Color.White, Color.TransparentWhite, 0f, Main.rand.Next(10, 50));
                    bubble.acceleration = new Vector2(0f, -0.2f);
                }
            }
		}
        /// <summary>
        /// A piercing, unreflectable fireball that slows to a stop. It deals radius damage every
        /// update and is drawn entirely through AstralDrill.MagmaBall particles.
        /// </summary>
        public class AstralMagmaBall : Main.EnemyShot
        {
            /// <summary>
            /// Progress from 0 to 1. It drives the fade and ends the shot at 1.
            /// </summary>
            private float percent;
            private Vector2 basespeed;
            private float power;
            private int powerlevel;
            /// <summary>
            /// Registers itself without Init: it takes its own id, bursts a ring of flames, and
            /// joins Main.enemyshots at the end. A null owner makes the ball hit enemies rather
            /// than the player.
            /// </summary>
            public AstralMagmaBall(Vector2 position, Vector2 speed, float size, int powerlevel, Main.Enemy owner)
            {
                this.owner = owner;
                this.position = position;
                this.basespeed = speed;
                this.power = size;
                this.reflectable = false;
                this.piercing = true;
                this.powerlevel = powerlevel;
                this.shotid = Main.NewShotID();
                for (int i = 0; i < 10; i = i + 1)
                {
                    Main.ParticleSp flame = new Main.ParticleSp(Main.ParticleSpType.Fire);
                    flame.position = position;
                    // Ten flames, one every 36 degrees, flying outward at 15 × power.
                    flame.angle = 6.2831855f * (float)i / 10f;
                    flame.speed = Main.AngleToVector(flame.angle) * 15f * this.power;
                    flame.scale = new Vector2(3f, 1f) * this.power * 4f;
                    flame.deletetime = 20;
                    // Computed while deletetime is still 20, so X shrinks and Y grows by a
                    // twentieth of the starting scale per frame.
                    flame.scaleadd = new Vector2(-1f, 1f) * flame.scale / (float)flame.deletetime;
                    if (powerlevel > 1)
                    {
                        flame.graphics.Y += 192;
                    }
                    else if (powerlevel > 0)
                    {
                        flame.graphics.Y += 272;
                    }
                    flame.deletespeed = 0.5f / (float)flame.deletetime;
                    // deletetime is halved only after scaleadd and deletespeed have used the value
                    // 20.
                    flame.deletetime /= 2;
                }
                Main.ShakeScreen(10, 10f);
                Main.BigExplosion(position, 10, this.power / 2f, this.power / 2f, Color.White);
                if (owner == null)
                {
                    this.isPlayerControlled = true;
                }
                Main.enemyshots.Add(this);
            }
            public override void Update()
            {
                // fade stays 1 until percent reaches 0.5 and then falls linearly to 0 at 1. For
                // example, percent 0.6 gives 0.8.
                float fade = Math.Min(2f - this.percent * 2f, 1f);
                // A level-2 ball splits once fade drops below 0.5, which means percent has passed
                // 0.75. At the level-2 step of 1/120 that happens after roughly 90 updates, so a
                // level-2 ball never reaches percent 1.
                if (fade < 0.5f && this.powerlevel > 1)
                {
                    float volume = 0.5f;
                    Sound.Play("flame", volume, -0.5f, true, this.position);
                    Sound.Play("demonblast", volume, 0f, true, this.position);
                    Sound.Play("explode2", volume, -0.5f, true, this.position);
                    Sound.Play("beastrumble", volume, 0f, true, this.position);
                    Sound.Play("nuke4", volume, 0.5f, true, this.position);
                    Sound.Play("nuke4", volume, 1f, true, this.position);
                    int splitShotId = Main.NewShotID();
                    for (int i = 0; i < 4; i = i + 1)
                    {
                        // Four children move along basespeed rotated by 0, 90, 180 and 270
                        // degrees, with half the power. They are level 1, so they do not split
                        // again, and all four share one new shot id.
                        new Main.AstralMagmaBall(this.position, Main.RotateVectorAroundPoint(this.basespeed, Vector2.Zero, MathHelper.ToRadians((float)(i * 90))), this.power / 2f, 1, this.owner).shotid = splitShotId;
                    }
                    this.delete = true;
                    return;
                }
                // Speed is rebuilt from basespeed every update, so the ball slows with fade and
                // stops when fade reaches 0.
                this.speed = this.basespeed * fade;
                base.Update();
                bool hit = false;
                if (this.isPlayerControlled)
                {
                    // The burn tag is added just before the enemy collision check.
                    Main.collisioninfo.Add("burn:300");
                    // Radius is 100 × power × fade and damage is 30 × power. Only a full hit
                    // triggers the effects below.
                    hit = (Main.CollisionRadiusEnemy(this.position, (int)(100f * this.power * fade), (int)(30f * this.power), this.shotid, new int[]
                    {
                        19
                    }, false, 1f, Vector2.Zero) == Main.DamageRet.HitFull);
                }
                else
                {
                    // Against the player, the radius is the same and damage is 10 + 5 ×
                    // powerlevel. A return value of 2 counts as a hit.
                    hit = (Main.CollisionRadiusPlayer(this.position, (int)(100f * this.power * fade), (float)(10 + this.powerlevel * 5), this.owner) == 2);
                }
                if (hit)
                {
                    Main.ShakeScreen(10, 10f);
                    Main.FreezeForFrames((int)(10f * this.power));
                    Color explosionColor = Color.Orange;
                    // Explosion colour by level: orange at 0, pale cyan at 1 and pale green at 2.
                    if (this.powerlevel == 1)
                    {
                        explosionColor = new Color(128, 255, 255);
                    }
                    if (this.powerlevel == 2)
                    {
                        explosionColor = new Color(128, 255, 128);
                    }
                    Main.BigExplosion(this.position, 30, 0.3f, 0.3f, explosionColor);
                    Sound.Play("explode2", 1f, 1f, true, this.position);
                    Sound.Play("explode2", 1f, 0f, true, this.position);
                }
                // The visuals shrink with fade because power is multiplied by it here.
                Main.AstralDrill.MagmaBall(this.power * fade, this.powerlevel, this.position);
                // Level 2 advances twice as fast as other levels: 120 updates to percent 1 instead
                // of 240.
                if (this.powerlevel == 2)
                {
                    this.percent += 0.008333334f;
                }
                else
                {
                    this.percent += 0.004166667f;
                }
                if (this.percent >= 1f)
                {
                    this.delete = true;
                }
            }
            /// <summary>
            /// Intentionally draws nothing, because the visible ball is the particles from
            /// MagmaBall.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }
        }
        /// <summary>
        /// A short-lived droplet pulled by a per-instance gravity, with speed capped at 5. It
        /// counts down time until removal and hits the player or enemies depending on
        /// isPlayerControlled.
        /// </summary>
        public class AstralWater : Main.EnemyShot
        {
            private Vector2 gravity;
            private int time;
            private int powerlevel;
            private int frame;
            public AstralWater(Vector2 position, Vector2 speed, Vector2 gravity, int powerlevel, int time, Main.Enemy owner)
            {
                this.shotid = Main.NewShotID();
                this.powerlevel = powerlevel;
                // Angle from the velocity tip back to the origin, which is the reverse of the
                // heading. The splash particles fan out 125 degrees to either side of it.
                float angle = Main.AngleTo(speed, Vector2.Zero);
                // Three pairs of splash particles at speeds 5, 10 and 15, one of each pair on each
                // side.
                for (int i = 1; i < 4; i = i + 1)
                {
                    Color color;
                    // Level 0 splashes use bluish random tints. Any other level uses orange-red
                    // tints.
                    if (powerlevel == 0)
                    {
                        color = new Color((byte)Main.rand.Next(100, 200), (byte)Main.rand.Next(100, 200), (byte)255);
                    }
                    else
                    {
                        color = new Color(255, (byte)Main.rand.Next(100, 200), 100);
                    }
                    new Main.Particle(position, Main.AngleToVector(angle + MathHelper.ToRadians(125f)) * (float)i * 5f, 2, 5f, 0f, color, color, 1f, 10, new Vector2(1f, 0.3f), new Vector2(1f, 0.3f), angle);
                    new Main.Particle(position, Main.AngleToVector(angle - MathHelper.ToRadians(125f)) * (float)i * 5f, 2, 5f, 0f, color, color, -1f, 10, new Vector2(1f, 0.3f), new Vector2(1f, 0.3f), angle);
                }
                this.owner = owner;
                this.position = position;
                this.speed = speed;
                this.time = time;
                this.gravity = gravity;
                Main.enemyshots.Add(this);
            }
            public override void Update()
            {
                // Every fifth value of time leaves a trail puff, blue for player-controlled shots
                // and red otherwise. Its size is multiplied by min(time / 15, 1), so puffs shrink
                // during the last 15 counts.
                if (this.time % 5 == 0 && this.isPlayerControlled)
                {
                    new Main.Particle(this.position, -this.speed / 2f, 2, (float)(1 + this.powerlevel) * Math.Min((float)this.time / 15f, 1f), 0f, Color.White, new Color(0, 128, 255), 0f, 20, 3);
                }
                if (this.time % 5 == 0 && !this.isPlayerControlled)
                {
                    new Main.Particle(this.position, -this.speed / 2f, 2, (float)(1 + this.powerlevel) * Math.Min((float)this.time / 15f, 1f), 0f, Color.White, new Color(255, 0, 0), 0f, 20, 3);
                }
                // Player-controlled drops hit enemies only after 20 updates. frame is already
                // above 20 inside this test, so the damage argument comes out as 3. Any result
                // other than a miss removes the drop.
                if (this.frame > 20 && this.isPlayerControlled && Main.CollisionRadiusEnemy(this.position, 16, (this.frame > 10) ? 3 : 0, this.shotid, new int[]
                {
                    19
                }, false, 1f, Vector2.Zero) != Main.DamageRet.Miss)
                {
                    this.delete = true;
                }
                // Hostile drops can hurt the player only while more than 10 counts remain.
                if (!this.isPlayerControlled && this.time > 10 && Main.CollisionRadiusPlayer(this.position, 16, 10f, this.owner) == 2)
                {
                    this.delete = true;
                }
                this.frame++;
                base.Update();
                // Gravity is added after base.Update has moved the drop, so it first affects
                // position on the next update.
                this.speed += this.gravity;
                float maxSpeed = 5f;
                // Compares squared lengths, so only speeds above 5 are rescaled. A zero vector
                // never reaches Normalize.
                if (Main.DistanceSq(Vector2.Zero, this.speed) > maxSpeed * maxSpeed)
                {
                    this.speed.Normalize();
                    this.speed *= maxSpeed;
                }
                this.time--;
                // Deletion happens once time goes below 0, so a drop started with time 30 lives 31
                // updates.
                if (this.time < 0)
                {
                    this.delete = true;
                }
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                Color color;
                if (!this.isPlayerControlled)
                {
                    // Hostile drops pulse between red and yellow as the green channel follows
                    // sin(frame × 0.8).
                    color = new Color(1f, (float)Math.Sin((double)((float)this.frame * 0.8f)) * 0.5f + 0.5f, 0f);
                }
                else if (this.powerlevel == 0)
                {
                    color = new Color(0, 128, 255);
                }
                else if (this.powerlevel == 1)
                {
                    color = new Color(255, 128, 0);
                }
                else
                {
                    color = new Color(0, 128, 255);
                }
                // Rotates by the heading minus 90 degrees. Scale is 0.9 until the last 15 counts
                // of time, then shrinks to 0. The second call lays a translucent white highlight
                // from the row below over the same spot.
                this.DrawBasicLooped(spriteBatch, Main.particlegraphics, this.position, new Rectangle(642, 258, Main.brickheight, Main.brickheight), Main.AngleTo(Vector2.Zero, this.speed) - 1.5707964f, Vector2.One * Math.Min((float)this.time / 15f, 1f) * 0.9f, color);
                this.DrawBasicLooped(spriteBatch, Main.particlegraphics, this.position, new Rectangle(642, 322, Main.brickheight, Main.brickheight), Main.AngleTo(Vector2.Zero, this.speed) - 1.5707964f, Vector2.One * Math.Min((float)this.time / 15f, 1f) * 0.9f, new Color(255, 255, 255, 200));
            }
            /// <summary>
            /// Only powered drops leave a trail. Position is shifted temporarily so Draw renders at
            /// the offset, then restored, so the shot's state is unchanged afterward.
            /// </summary>
            public override void DrawTrail(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 positionadd)
            {
                if (this.powerlevel > 0)
                {
                    Vector2 savedPosition = this.position;
                    this.position += positionadd;
                    this.Draw(spriteBatch, texture, shottexture);
                    this.position = savedPosition;
                }
            }
        }
        public partial class AstralPowershot : Main.EnemyShot
        {
            /// <summary>
            /// Same four state fields as AstralWater: gravity, a countdown, a power level and a
            /// frame counter.
            /// </summary>
            private Vector2 gravity;
            private int time;
            private int powerlevel;
            private int frame;
        }
	}
}
