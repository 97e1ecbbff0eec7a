/*
 * Drill is a short-lived shot that reaches out from the player's savant window, damages enemies
 * just ahead of its tip each frame, can carve terrain when created, and draws a spinning bit. The
 * constructor turns weapon ids 0 to 9 into typesb flags, picks position and lifetime from them,
 * attaches to the first non-deleting SavantWindow and calls Update once so the drill starts in
 * place. Update drives a frame counter: damage and effects last Delay * cycles frames, followed by
 * one more Delay of shrinking before delete. Collision adds hit effects, and for type 1 it fires
 * lightning.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace kitty
{
    //I usually don't do this, but the Main class is broken up into many files
    public partial class Main : Game
    {
        public class Drill : PlayerShot
        {
			int numtypes;
			bool[] typesb;
			int[] weapontype;
			int frame;
			bool offsetapplied;
			/// <summary>
			/// Position within a split group, used for pitch and the type 3 side offset. For type
			/// 1, Update also counts it down as a start delay.
			/// </summary>
			public int splitoffset;
			public float pitchoverride;
			/// <summary>
			/// Frames per phase. With cycles 1 the drill is active for 8 frames and is deleted when
			/// frame reaches 16.
			/// </summary>
			public static int Delay = 8;
			SavantWindow window;
			/// <summary>
			/// Lifetime multiplier: 1 by default, 5 for type 1 and 2 for type 4. Type 4 wins when
			/// both are set.
			/// </summary>
			int cycles;
			Color c1;
			Color c2;
			SoundEffectInstance sound;
			public override void SetShotDelay()
			{
			}
			public Drill(Vector2 overrideposition, int overrideslash, int[] type, int[] fulltype, int splitoffset)
			{
				typesb = new bool[numweapons];
				cycles = 1;
				framesuntilshot = -1;
				weapontype = type;
				originalshottypes = fulltype;
				for (int i = 0; i < type.Length; i++)
				{
					if (type[i] >= 0 && type[i] <= 9)
					{
						typesb[type[i]] = true;
						numtypes++;
					}
				}
				timeslowimmune = true;
				piercebarriers = true;
				piercedefense = true;
				shotnum = player.shotnum;
				damage = 7;
				radius = 30;

				if (typesb[1])
				{
					radius /= 2;
				}
				Init();
				angle = MathHelper.ToRadians(player.shootangle);
				SetColor();

				// Type 7 turns each split 120 degrees per unit of splitoffset and leaves the field
				// at 0, so pitch and the type 3 offset treat every split as the centre one.
				if (typesb[7])
				{
					angle += splitoffset * MathHelper.ToRadians(120f);
				}
				else
				{
					this.splitoffset = splitoffset;
				}
				if (typesb[1])
				{
					position = overrideposition;
					cycles = 5;
				}
				if (typesb[4])
				{
					cycles = 2;
				}
				// Only the first live window is used. frame-- cancels Update's increment, so the
				// drill is positioned at once while staying on frame 0. A type 1 drill still
				// counting down returns before that increment and is left at frame -1.
				for (int i = 0; i < playershots.Count(); i++)
				{
					if (playershots[i] is SavantWindow && !(playershots[i] as SavantWindow).deleting)
					{
						window = (playershots[i] as SavantWindow);
						if (window.drilldelay > 0)
						{
							pitchoverride = 1f;
						}
						frame--;
						Update();
						break;
					}
				}
				// Type 4 drills start at a random point within 100 pixels of the window, pushed 40
				// pixels forward. The point is redrawn in the square until it falls inside the
				// circle. After that the drill flies on its own.
				if (window != null && typesb[4])
                {
					int r = 100;
					Vector2 var = Vector2.One * r;
					
					while (DistanceSq(Vector2.Zero, var) > r * r)
					{
						var = new Vector2((float)rand.Next(-r, r), (float)rand.Next(-r, r));
					}
					position = window.position + var + AngleToVector(angle) * 40;
					offsetapplied = false;
				}
                if (!typesb[4])
				{
					Vector2 angle = AngleToVector(this.angle);
					Vector2 position = this.position + angle * 30;
					float extent = 25;
					int k = 0;
					for (int j = 0; j < 8; j++)
					{
						// Samples 8 points, one every 45 degrees on a 25 pixel ring centred 30
						// pixels ahead, with camera subtracted from X for the terrain lookup.
						// Values 1 and above 2 count as solid.
						byte t = TerrainCheckSpecific(position + AngleToVector(j * MathHelper.ToRadians(45)) * extent - new Vector2(camera, 0));
						if (t == 1 || t > 2)
						{ k++; }
					}
					if (k > 0)
					{
						Main.DestroyTerrainCircle(position, 70, 5, 2);
						for (int x = 0; x < 2; x++)
						{
							float ang = this.angle + MathHelper.ToRadians(180 + RandUnit() * 60);
							Color color = Color.Lerp(c1, c2, (float)rand.NextDouble());
							if (typesb[9])
							{
								color = Main.HSV((float)rand.NextDouble(), 1f, 1f);
							}
							Particle particle = new Particle(this.position + angle * 64, AngleToVector(ang) * 7, 5, 1f, 2,
							new Color(color.R, color.B, color.G), Color.White, 0, 20, new Vector2(1, 0.5f), new Vector2(1, 0), ang);
							particle.isHitEffect = true;
						}
						if (typesb[8])
						{ 
							// Two rocks per solid sample (for example, 3 samples give 6), thrown
							// back against the drill direction at speed 5 to 7 plus jitter, each
							// dealing double damage.
							for (int i = 0; i < k * 2; i++)
							{
								RockChunkP rock = new RockChunkP(this.position + AngleToVector(RandAngle()) * RandUnit() * 10, 
								-angle * (float)rand.Next(5, 8) 
								+ AngleToVector(RandAngle()) * RandUnit() * 3, angle / 15, rand.Next(10, 25), originalshottypes, false);
								rock.shotid = shotid;
								rock.damage = damage * 2;
                            }
							Sound.Play("explode", 1, 0.5f + RandUnit() * 0.1f, true, this.position);
						}
						if (typesb[2])
						{
							Collision(true);
						}
						if (window != null)
						{
							window.drilldelay = Delay / 2;
						}
					}
				}
				// Volume is 1, or 0.6 with type 3, or 0 with type 1, which overrides type 3. Type
				// 1 gets its audible start from Update's frame 0 instead.
				float buff = 1f;
                if (typesb[3])
                {
					buff = 0.6f;
                }
				if (typesb[1])
				{
					buff = 0f;
                }
				// Only an unsplit or centre drill sounds. shotnum 0 or any type 1 plays the start
				// sound, later even shots play the loop, and odd shots play nothing, leaving sound
				// null so Update skips retuning it.
				if ((!typesb[7] || splitoffset == 0) && (shotnum == 0 || typesb[1]))
				{
					sound = Sound.Play("drillstart", buff, GetPitch());
				}
				else if ((!typesb[7] || splitoffset == 0) && (shotnum % 2 == 0))
                {
					sound = Sound.Play("drill", buff, GetPitch());
				}
				Main.DeleteShotsInCircle(position + AngleToVector(angle) * 20, 30, false, typesb[0], true, typesb[0]);
				Main.DeleteShotsInCircle(position + AngleToVector(angle) * -30, 55, false, typesb[0], true, typesb[0]);
				Main.DestroyPlatforms(35, position, 1, true);
				if (typesb[9])
				{
					int realshotdelay = player.shotdelay;
					// Three shots form an arrow. The centre one is 48 pixels ahead; the sides are
					// 52 pixels behind (48 - 100) and 60 pixels to either side.
					for (int j = -1; j <= 1; j++)
					{
						CombinedShotSavant s = new CombinedShotSavant(new int[] { 9, 5, 6 }, originalshottypes, position + 
						AngleToVector(angle) * (48 - Math.Abs(j) * 100) + AngleToVector(angle + MathHelper.ToRadians(90)) *
						j * 60,
						angle, true, 0, false);
						s.createWindow = false;
						s.Init();
						s.shotid = shotid;
						s.damage = damage;
					}
					player.shotdelay = realshotdelay;
				}
			}

			/// <summary>
			/// Takes 1 - drillpercent while the window drills in direction 1, or pitchoverride when
			/// it is nonzero. The value is clamped to 0..1 and halved, then a per-type base is
			/// added. Example with the standard type, override 1 and splitoffset 1: 0.5 + 0.2 + 0.3
			/// = 1.0; with splitoffset -1 it is 0.4.
			/// </summary>
			float GetPitch()
			{
				float pitch = 0f;
				if (window != null && window.drilldirection == 1)
				{
					pitch = 1 - window.drillpercent;
				}
				if (pitchoverride != 0f)
				{
					pitch = pitchoverride;
				}
				pitch = MathHelper.Clamp(pitch, 0f, 1f) * 0.5f;
				if (typesb[9])
				{
					pitch += 0.4f;
				}
				else if (typesb[2])
				{
					pitch += 0f;
				}
				else 
				{
					pitch += 0.2f + splitoffset * 0.3f;
				}
				return pitch;
            }

			public override void Init()
			{
				base.Init();
			}
			public override void Update()
			{
				// Type 1 waits splitoffset + 1 frames without advancing frame. For example, 2
				// counts down 2, 1, 0 and the drill starts once it reaches -1.
				if (typesb[1] && splitoffset >= 0)
                {
					splitoffset--;
					return;
				}
				Vector2 anglev = AngleToVector(angle);

				// Anchored drills are placed 70 pixels out from the window every frame, so they
				// follow it. Type 4 and type 1 drills instead fly at 8 and 10 pixels per frame.
				bool anchored = window != null && !window.delete && !typesb[4] && !typesb[1];
				if (anchored)
				{
					position = window.position + anglev * (70);
				}
				if (typesb[4])
                {
					position = position + anglev * 8;
				}
				if (typesb[1])
				{
					position = position + anglev * 10;
				}
				// Moves the drill 150 * (1 - |splitoffset| / 2) forward and 100 * splitoffset
				// sideways, so splitoffset 1 gives 75 forward and 100 sideways. Anchored drills
				// need this every frame because their position was just reset; free drills apply
				// it once.
				if (typesb[3] && (anchored || !offsetapplied))
                {
					offsetapplied = true;
					position = position + AngleToVector(angle) * 150 * (1 - Math.Abs(splitoffset) * 0.5f);
					position = position + AngleToVector(angle + (MathHelper.ToRadians(90))) *
						100 * splitoffset;
                }
				int hitintensity = 0;
				Vector2 hitdistort = Vector2.Zero;
				if (typesb[8])
                {
					hitintensity = 4;
					hitdistort = RotateVectorAroundPoint(anglev, Vector2.Zero, RandUnit());
				}
				if (timer < 300)
				{
					if (damage > 0)
					{
                        collisioninfo.Add("slice:1");
                        if (Main.CollisionRadiusEnemy(position + anglev * 20, radius, damage, shotid,
								originalshottypes, piercedefense, hitintensity, hitdistort, this.hitintensity,
								this.hitdistort) == DamageRet.HitFull)
						{
							CollisionEnemy();
						}
					}
				}
				timer--;
				// These effect blocks run only in active frames: a sound every 4th frame, two
				// tornadoes every 2nd and a streak every 3rd.
				if ((frame % 4 == 0) && frame < Delay * cycles && !typesb[1])
				{
					Sound.Play("error", 0.75f, (float)rand.NextDouble() * 0.5f + 0.5f);
				}
				if ((frame % 2 == 0) && frame < Delay * cycles && !typesb[0])
				{
					float s = 1f;
					new ParticleTornado(position + anglev * 64, angle,
					30, s, GetTornadoColor()).speed = anglev * -5;
					new ParticleTornado(position + anglev * 64, angle,
					15, s, GetTornadoColor()).speed = anglev * -10;
				}
				if ((frame % 3 == 0) && frame < Delay * cycles && !typesb[1] && !typesb[7])
				{
					ParticleSp p;
					if (typesb[2])
					{
						p = new ParticleSp(ParticleSpType.PlasmaWind);
						p.laserwidth *= 5f;
					}
					else
					{
						p = new ParticleSp(ParticleSpType.Lightning);
					}
					p.position = position + RotateVectorAroundPoint(anglev, Vector2.Zero, (float)(Math.PI / 2)) * RandUnit() * 80
						- anglev * 64;
					p.position2 = position + AngleToVector(RandAngle()) * RandUnit() * 80;
					p.speed = anglev * -3;

					p.deletetime = 1;
					p.colortarget = new Color(1 - c2.R / 255f, 1 - c2.B / 255f, 1 - c2.G / 255f);
					if (typesb[0])
					{
						p.speed *= -2;
						p.speed2 = p.speed / 2;
						p.colortarget = new Color(1f, 1f, 1f);
						p.laserwidth *= 3;
					}
				}
				// Type 1 keeps its own sound schedule every 9 frames. Frame 0 plays the audible
				// start, because its constructor played it at volume 0.
				if ((frame % 9 == 0) && typesb[1])
				{
					if (frame == 0)
					{
						sound = Sound.Play("drillstart", 0.4f, GetPitch());
					    PlaySoundsSavant(new int[2] { 1, 5 }, 1f);
					}
					else
					{
						sound = Sound.Play("drill", 0.2f, GetPitch());
					}
				}
				frame++;
				// When the active time ends, damage is zeroed. Type 1 then jumps to frame 1000:
				// Collision treats that as an enemy hit for its lightning, and 1000 exceeds Delay
				// * (cycles + 1), so the drill is deleted this frame.
				if (frame >= Delay * cycles)
				{
					damage = 0;
					if (typesb[1])
					{
						frame = 1000;
						Collision(false);
					}
				}
				if (frame >= Delay * (cycles + 1))
				{
					delete = true;
				}
				if (typesb[9])
				{
					SetColor();
				}
				if (sound != null)
				{
					sound.Pitch = GetPitch();
				}
			}
			/// <summary>
			/// Phase in 0..1 that repeats every 2 * Delay = 16 frames, shifted by half for odd
			/// shotnum so that alternate shots are out of step. Frame 4 gives 0.25, or 0.75 for an
			/// odd shot.
			/// </summary>
			float Percent()
            {
				if (shotnum % 2 == 0)
				{
					return ((float)frame / Delay / 2) % 1f;
				}
				else
				{
					return (((float)frame / Delay / 2f) + 0.5f) % 1f;
				}
			}
			void SetColor()
			{
				// First match wins. The global ice and fire colours override every type, and
				// otherwise a drill with several types takes the colours of the earliest listed
				// type.
				if (Main.Particle.iceColor)
                {
					c1 = new Color(255, 255, 255);
					c2 = new Color(0, 255, 100);
				}
				else if (Main.Particle.fireColor)
                {
					c1 = new Color(255, 255, 255);
					c2 = new Color(255, 0, 0);
                }
				else if (typesb[0]) //reverse
                {
					c1 = new Color(255, 0, 255);
					c2 = new Color(0, 255, 255);
				}
				else if (typesb[1]) //debuff only
                {
					c1 = new Color(255, 0, 255);
					c2 = new Color(255, 0, 255);
				}
				else if (typesb[2]) //fire
				{
					c1 = new Color(255, 0, 255);
					c2 = new Color(255, 0, 0);
				}
				else if (typesb[3])
                {
					c1 = new Color(255, 0, 255);
					c2 = new Color(255, 255, 0);
				}
				else if (typesb[4])
                {
					c1 = new Color(0, 255, 0);
					c2 = new Color(255, 255, 128);
				}
				else if (typesb[7])
                {
					c1 = new Color(255, 0, 255);
					c2 = new Color(255, 255, 255);
				}
				else if (typesb[8])
                {
					c1 = new Color(0, 255, 128);
					c2 = new Color(0, 255, 255);
				}
				else if (typesb[9])
                {
					c1 = Main.HSV(Percent(), 1, 1);
					c2 = c1;
				}
				else //standard
				{
					c1 = new Color(0, 0, 255);
					c2 = new Color(255, 0, 255);
				}
			}
			Color GetTornadoColor()
            {
				// c1's blue is read into g and its green into b, swapping the channels as the
				// particles do. Each channel is then pulled a random amount toward 1, giving a
				// lighter tint.
				float r = (float)c1.R / 255;
				float g = (float)c1.B / 255;
				float b = (float)c1.G / 255;
				r = MathHelper.Lerp(r, 1, (float)rand.NextDouble());
				g = MathHelper.Lerp(g, 1, (float)rand.NextDouble());
				b = MathHelper.Lerp(b, 1, (float)rand.NextDouble());
				return new Color(r, g, b);
            }
			public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
			{
				// Draws up to three copies one playwidth apart, so the drill shows across the wrap
				// edge; Mission mode draws only the centre copy. Copies more than 60 pixels
				// outside the view are skipped.
				for (int m = -Main.playwidth; m <= Main.playwidth; m += Main.playwidth)
				{
					if (m == 0 || gamemode != GameMode.Mission)
					{
						Vector2 newdestination = Loop(position);
						newdestination.X += m;
						float f = Percent();

						float timeslowpercent = 1 - f;

						if (newdestination.X + 60 >= 0 && newdestination.X - 60 <= screenwidth / camerazoom)
						{
							enemyEffectH.Parameters["alpha"].SetValue(timeslowpercent);
							enemyEffectH.Parameters["hixantpercent"].SetValue(hixantpercent - silhouettepercent);

							float lerp = (float)Math.Sin(2 * Math.PI * frame / Delay) / 2 + 0.5f;
							Vector2 xy = Vector2.One;
							// Type 4 grows in length from 0 over the first Delay frames. shotnum 0
							// and type 1 also start three times as tall and settle to normal
							// height. After the active time, height shrinks to 0 over one Delay,
							// and types 1 and 7 are drawn at half height.
							if (typesb[4] && frame < Delay)
                            {
								xy.X -= 1 - (float)frame / Delay;
                            }
							else if (shotnum == 0 || typesb[1])
                            {
								if (frame < Delay)
                                {
									xy.X -= 1 - (float)frame / Delay;
									xy.Y += 2 * (1 - (float)frame / Delay);
                                }
                            }
							if (frame >= Delay * cycles)
                            {
								xy.Y *= 1 - (float)(frame - (Delay * cycles)) / Delay;
                            }
							if (typesb[1] || typesb[7])
                            {
								xy.Y /= 2;
                            }

							int overridetype = (int)(Percent() * 4) % 4;
							if (typesb[0])
                            {
								overridetype = (3 - overridetype);
                            }
							Rectangle sourceRectangle = new Rectangle(overridetype * 64 + 1, 513, 62, 62);

							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
							enemyEffectH.Begin();
							enemyEffectH.CurrentTechnique.Passes[0].Begin();
							spriteBatch.Draw(shotgraphics, newdestination, sourceRectangle, Color.Lerp(c2, c1, lerp), angle, new Vector2(32 + 10 * f,
								32), xy * 2 * new Vector2(1f + f, 1f + f), SpriteEffects.None, 0f);
							enemyEffectH.CurrentTechnique.Passes[0].End();
							enemyEffectH.End();
							spriteBatch.End();

							if (typesb[9] || typesb[4])
							{
								enemyEffectH.Parameters["alpha"].SetValue(0.7f);
								spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
							}
							else
							{
								enemyEffectH.Parameters["alpha"].SetValue(0.7f);
								spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
							}
							enemyEffectH.Begin();
							enemyEffectH.CurrentTechnique.Passes[0].Begin();
							spriteBatch.Draw(shotgraphics, newdestination, sourceRectangle, Color.Lerp(c1, c2, lerp), angle, new Vector2(32,
								32), xy * 2, SpriteEffects.None, 0f);
							spriteBatch.Draw(shotgraphics, newdestination, new Rectangle(257, 513, 126, 62), Color.White, angle, new Vector2(64,
								63), xy, SpriteEffects.None, 0f);
							spriteBatch.Draw(shotgraphics, newdestination, new Rectangle(257, 513, 126, 62), Color.White, angle, new Vector2(64,
								1), xy, SpriteEffects.FlipVertically, 0f);

							enemyEffectH.CurrentTechnique.Passes[0].End();
							enemyEffectH.End();
							spriteBatch.End();
						}
					}
				}
			}
			public override void Collision(bool isenemy)
            {
                if (isenemy)
                {
					FreezeForFrames(3);
					// The next if is this one's body, so the window is put into drill delay only
					// when the hit enemy exists and is alive, and never for type 4.
					if (window != null && collidedid != null && !collidedid.dead)
					if (!typesb[4])
					{
						window.drilldelay = Delay;
                    }
					Vector2 anglev = AngleToVector(angle);
					pitchoverride = 1f;
					Sound.Play("drillstart", 0.3f, GetPitch() - 1);
					if (collidedid != null && !typesb[8])
					{
						collidedid.knockback = AngleToVector(AngleTo(collidedid.position, position + anglev * 48)) * 3;
                    }
					float a = RandAngle();
					a += (float)Math.PI / 2;
					new Particle(position + anglev * 64, AngleToVector(a) * 10, 4, 10, 10,
						Color.White, Color.White, 0, 10, new Vector2(1, 0.02f), new Vector2(1, 0), a);
					for (int i = 0; i < 4; i++)
					{
						a = angle + MathHelper.ToRadians(180 + RandUnit() * 60);
						Color color = Color.Lerp(c1, c2, (float)rand.NextDouble());
						new Particle(position + anglev * 64, AngleToVector(a) * 7, 5, 1f, 2,
							new Color(color.R, color.B, color.G), Color.White, 0, 20, new Vector2(1, 0.5f), new Vector2(1, 0), a);
					}
					for (int i = 0; i < 2; i++)
					{
						a = angle + MathHelper.ToRadians(180 + RandUnit() * 60);
						Color color = Color.Lerp(c1, c2, (float)rand.NextDouble());
						if (typesb[9])
						{
							color = Main.HSV((float)rand.NextDouble(), 1f, 1f);
						}
						Particle particle = new Particle(position + anglev * 64, AngleToVector(a) * 7, 5, 1f, 2,
							new Color(color.R, color.B, color.G), Color.White, 0, 20, new Vector2(1, 0.5f), new Vector2(1, 0), a);
						particle.isHitEffect = true;
					}
					if (typesb[2])
					{
						Main.BigExplosion(position + anglev * 60, 10, 0.2f, 0.3f, Color.Red);
						int shotdelaytemp = player.shotdelay;
						ExplodeS explode = new ExplodeS();
						explode.size = 1f;
						explode.nosplit = true;
						explode.createWindow = false;
						explode.position = position;
						explode.Init();
						explode.originalshottypes = originalshottypes;
						explode.angle = RandAngle();
						explode.speed = AngleToVector(explode.angle) * 5;
						explode.damage = damage;
						explode.noflash = true;
						explode.Collision(isenemy);
						player.shotdelay = shotdelaytemp;
					}
				}
				if (typesb[1])
				{
					// Frame 1000 is set only by Update at the end of a type 1 drill's life, so
					// that call is handled as an enemy hit here.
					if (frame >= 1000)
					{ isenemy = true; }
					// Enemy hits fire three bolts at angle - 1, angle and angle + 1 radians. A
					// wall hit fires only the centre bolt, turned back by pi, after stepping its
					// start at most 20 pixels while the terrain check holds.
					for (int k = -1; k <= 1; k++)
					{
						if (isenemy || k == 0)
						{
							delete = true;
							float tempangle = angle + k;
							if (!isenemy)
							{
								tempangle += (float)Math.PI;
							}
							Vector2 position = this.position;
							Vector2 anglev = AngleToVector(tempangle);
							for (int i = 0; TerrainCheckCamera(position) && i < 20; i++)
							{
								position += anglev;
							}
							new SavantInstantLightning(-1, originalshottypes, damage, position, tempangle, 0.5f, 100, 300, true, shotid, 0, 0);
						}
					}
					Sound.Play("zap", 1f, 0.5f, true, position);
					Sound.Play("shot3", 1f, 1f, true, position);
				}
			}
		}
	}
}
