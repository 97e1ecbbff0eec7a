using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
namespace kitty
{
	public partial class Main
	{
		/// <summary>
		/// An arcing shot under 0.08 gravity. The plain shot explodes on first contact. The super
		/// shot stops, swells for 80 frames, then sends damage outward along four diagonal arms
		/// until it is deleted.
		/// </summary>
		public class Cannonball : EnemyShot
		{
			/// <summary>
			/// Starts as true so a shot fired from inside terrain is not detonated by that terrain.
			/// The flag clears the first frame the shot is free. The fortress boss fires from
			/// positions where this exemption is not wanted.
			/// </summary>
			private bool startedinwall = true;

			private float size;

			public int frame;

			public bool collided;

			public bool willhitspear;

			private bool super;

			public Cannonball(Vector2 pos, Vector2 spd, float size, bool shoteffect, Enemy owner, bool super)
			{
				if (owner is FortressVirs)
				{
					startedinwall = false;
				}
				position = pos;
				speed = spd;
				this.size = size;
				this.super = super;
				frame = 0;
				acceleration.Y = 0.08f;
				if (shoteffect)
				{
					// The muzzle burst is oriented along the launch velocity, and its particle
					// count scales with size (40 per unit).
					float angle = AngleTo(Vector2.Zero, speed);
					for (int i = 0; (float)i < 40f * size; i++)
					{
						float num = RandUnit();
						ParticleSp particleSp = new ParticleSp(ParticleSpType.Fire);
						particleSp.position = position + RotateVectorAroundPoint(new Vector2(0f, num * 40f * size), Vector2.Zero, angle);
						particleSp.speed = RotateVectorAroundPoint(new Vector2((float)rand.NextDouble() * -10f, num * 3f) * size, Vector2.Zero, angle);
						particleSp.scale = Vector2.One * 2f * size;
						particleSp.deletetime = rand.Next(10, 20);
						particleSp.scaleadd = new Vector2(0f, particleSp.scale.Y / (float)particleSp.deletetime);
						particleSp.angle = AngleTo(Vector2.Zero, particleSp.speed);
						if (this.super)
						{
							particleSp.graphics.Y += 40;
							particleSp.color = new Color(byte.MaxValue, (byte)100, (byte)100);
						}
						else if (owner.UseCustomFireColor())
						{
							particleSp.SetFireColor(owner.FireColor());
						}
					}
				}
				shotid = NewShotID();
				this.owner = owner;
				Init();
			}

			public override void Update()
			{
				// The super shot's frame stays at 0 during flight, so frame == 0 marks its first
				// collided frame, when the initial blast fires once.
				if (!super)
				{
					frame++;
				}
				if (!collided)
				{
					base.Update();
				}
				if ((float)position.Y > (float)playheight + 128f && !loopvertically)
				{
					delete = true;
				}
				if ((float)position.Y > (float)screenheight / camerazoom + cameray + 128f && loopvertically)
				{
					delete = true;
				}
				// Samples terrain on rings every 10 px out to 60*size. The sample angles rotate
				// with frame so gaps are covered over time.
				for (int num = (int)(size * 60f); num > 0; num -= 10)
				{
					for (int i = 0; i < 10; i++)
					{
						if (TerrainCheckCamera(position + AngleToVector((float)i * MathHelper.ToRadians((float)(36 + frame))) * (float)num))
						{
							collided = true;
						}
					}
				}
				if (BurnVines(position, 30f))
				{
					collided = true;
				}
				if (!collided)
				{
					startedinwall = false;
				}
				// Contact is ignored until the shot has left the wall it started in.
				if (collided && startedinwall)
				{
					collided = false;
				}
				if (!loopvertically && position.Y > (float)playheight - screenbottomthreshold)
				{
					collided = true;
				}
				// The plain shot is removed on contact; the super shot keeps updating to play its
				// bloom.
				if (collided && !super)
				{
					delete = true;
				}
				if (!collided)
				{
					if (isPlayerControlled && CollisionRadiusEnemy(position, (int)(60f * size), 100, shotid, new int[0], true, 0f, Vector2.Zero) != 0)
					{
						collided = true;
					}
					if (!isPlayerControlled && !player.projectileimmune && CollisionRadiusPlayer(position, (int)(45f * size), 15f, owner) == 2)
					{
						collided = true;
					}
					for (int j = 0; j < 3; j++)
					{
						ParticleSp particleSp = new ParticleSp(ParticleSpType.Fire);
						float num2 = RandAngle();
						if (super)
						{
							particleSp.position = position;
						}
						else
						{
							particleSp.position = position + AngleToVector(num2) * 50f * size;
						}
						particleSp.speed = AngleToVector(num2) * 1f * size;
						particleSp.deletetime = rand.Next(30, brickheight);
						particleSp.scale = new Vector2(1f, 4f) * size;
						// Integer division: 3 / deletetime is 0 for any deletetime of 30 or more,
						// so this growth term is zero.
						particleSp.scaleadd = new Vector2(3 / particleSp.deletetime, 0f) * size;
						particleSp.angle = num2;
						particleSp.deletetime /= 2;
						if (rand.Next(0, 4) > 0)
						{
							particleSp.layer = 0;
						}
						else
						{
							particleSp.color = Color.Gray;
						}
						if (super)
						{
							particleSp.graphics.Y += 40;
							particleSp.color = new Color(byte.MaxValue, (byte)100, (byte)100);
						}
						else if (owner.UseCustomFireColor())
						{
							particleSp.SetFireColor(owner.FireColor());
						}
					}
				}
				if (super && size > 0f)
				{
					ParticleSp particleSp2 = new ParticleSp(ParticleSpType.Fire);
					RandAngle();
					particleSp2.position = position;
					particleSp2.speed = speed;
					if (collided)
					{
						particleSp2.deletetime = 10;
					}
					else
					{
						particleSp2.deletetime = 20;
					}
					particleSp2.deletespeed = 0.2f;
					particleSp2.scale = new Vector2(5f, 5f) * size;
					// Same integer division: 3 / 10 and 3 / 20 both give 0, so only the Y shrink
					// applies.
					particleSp2.scaleadd = new Vector2(3 / particleSp2.deletetime, -5f / (float)particleSp2.deletetime) * size;
					particleSp2.angle = RandAngle();
					particleSp2.deletetime /= 2;
					particleSp2.graphics.Y += 40;
					if (!collided)
					{
						particleSp2.color = new Color(100, (byte)100, byte.MaxValue);
						particleSp2.scale *= 1.2f;
						particleSp2.scaleadd *= 1.2f;
					}
					else
					{
						particleSp2.color = new Color(byte.MaxValue, byte.MaxValue, (byte)100);
					}
				}
				if (collided)
				{
					if (!super)
					{
						if (!isPlayerControlled)
						{
							// Enemy-fired plain shots explode 20% smaller.
							size *= 0.8f;
						}
						Sound.Play("explode", 1f, -1f, true, position);
						Sound.Play("explode2", 1f, -1f, true, position);
						Sound.Play("flame", 0.5f, 1f, true, position);
						delete = true;
						if (isPlayerControlled)
						{
							CollisionRadiusEnemy(position, (int)(300f * size), 100, shotid, new[]
							{
								-1
							}, true, 4f, Vector2.Zero);
						}
						else
						{
							CollisionRadiusPlayer(position, (int)(170f * size), 15f, false, 2, owner);
						}
						// Fortress boss shots leave terrain intact.
						if (!(owner is FortressVirs))
						{
							DestroyTerrainCircle(position, (int)(200f * size), 10f, 2);
						}
						ShakeScreen(30, 10f);
						BigExplosion(position, 30, 0.2f, 0.5f * size, Color.Red);
						for (int k = 0; k < 20; k++)
						{
							ParticleSp particleSp3 = new ParticleSp(ParticleSpType.Fire);
							float num3 = RandAngle();
							particleSp3.position = position;
							particleSp3.deletetime = rand.Next(10, 30);
							particleSp3.scale = new Vector2((float)rand.NextDouble() * 0.5f + 0.5f, 1f) * 20f * size;
							particleSp3.scaleadd = new Vector2(-particleSp3.scale.X / (float)particleSp3.deletetime, 0f);
							particleSp3.angle = num3;
							particleSp3.deletespeed = 1f / (float)particleSp3.deletetime;
							if (owner.UseCustomFireColor())
							{
								particleSp3.SetFireColor(owner.FireColor());
							}
						}
					}
					else
					{
						if (frame == 0)
						{
							Sound.Play("explode", 1f, -1f, true, position);
							Sound.Play("explode2", 1f, -1f, true, position);
							Sound.Play("flame", 0.5f, 1f, true, position);
							if (isPlayerControlled)
							{
								CollisionRadiusEnemy(position, (int)(200f * size), 100, shotid, new[]
								{
									-1
								}, true, 4f, Vector2.Zero);
							}
							else
							{
								CollisionRadiusPlayer(position, (int)(150f * size), 15f, false, 2, owner);
							}
							if (!(owner is FortressVirs))
							{
								DestroyTerrainCircle(position, (int)(200f * size), 10f, 2);
							}
							ShakeScreen(30, 10f);
							BigExplosion(position, 30, 0.2f, 0.5f, Color.Purple);
							for (int l = 0; l < 20; l++)
							{
								ParticleSp particleSp4 = new ParticleSp(ParticleSpType.Fire);
								float num4 = RandAngle();
								particleSp4.position = position;
								particleSp4.deletetime = rand.Next(5, 10);
								particleSp4.scale = new Vector2((float)rand.NextDouble() * 0.5f + 0.5f, 1f) * 20f;
								particleSp4.scaleadd = new Vector2(-particleSp4.scale.X / (float)particleSp4.deletetime, 0f);
								particleSp4.angle = num4;
								particleSp4.deletespeed = 1f / (float)particleSp4.deletetime;
								particleSp4.graphics.Y += 40;
								particleSp4.color = new Color(byte.MaxValue, (byte)100, byte.MaxValue);
							}
						}
						else
						{
							if (isPlayerControlled)
							{
								CollisionRadiusEnemy(position, (int)(100f * size), 100, shotid, new[]
								{
									-1
								}, true, 4f, Vector2.Zero, 1f, true, null, typeof(GigaDengrahx));
							}
							else if (player.enemycontrolling == null || !(player.enemycontrolling is GigaDengrahx))
							{
								CollisionRadiusPlayer(position, (int)(50f * size), 15f, false, 2, owner);
							}
						}
						frame++;
						// num5 is the arm phase, starting 30 frames after impact. Arms run while
						// it is under 90, so the shot is deleted at frame 120.
						int num5 = frame - 30;
						if (frame < 80)
						{
							// Size follows sin over 0..270 degrees plus 1: it rises to 2 at frame
							// about 27, falls to 0 at frame 80, then is forced to 0. The extra
							// term widens the peak, for example 2 becomes 2.6.
							size = (float)Math.Sin((double)MathHelper.ToRadians((float)(270 * frame) / 80f)) + 1f;
							size += (size * size - size) * 0.3f;
							speed = Vector2.Zero;
						}
						else
						{
							size = 0f;
						}
						if (size > 0f && frame % 5 == 0)
						{
							Sound.Play("lightsaber", 1f, size - 1f, true, position);
						}
						// pi/4 offsets the four arms onto the diagonals.
						float num6 = 0.7853982f;
						if (num5 >= 0)
						{
							// The arm strength ramps smoothly from 0 to 2 over 80 frames of num5.
							float num7 = (float)Math.Sin((double)MathHelper.ToRadians(180f * Math.Min((float)num5 / 80f, 1f) - 90f)) + 1f;
							if (num7 > 0f && frame % 6 == 0 && num5 < 80)
							{
								Sound.Play("explode", num7, (float)num5 / 80f * 2f - 1f, true, position);
							}
							for (int m = 0; m < 4; m++)
							{
								if (num5 < 70)
								{
									for (int n = 0; (float)n < num7 * 3f; n++)
									{
										ParticleSp particleSp5 = new ParticleSp(ParticleSpType.Fire);
										float num8 = RandAngle();
										particleSp5.position = position + AngleToVector(RandAngle()) * RandUnit() * 20f * num7;
										particleSp5.speed = new Vector2(0f, -7f * num7);
										particleSp5.deletetime = 10;
										particleSp5.scale = new Vector2(3f, 5f);
										particleSp5.scaleadd = new Vector2(-3 / particleSp5.deletetime, 3 / particleSp5.deletetime) * num7;
										particleSp5.angle = (float)rand.Next(0, 4) * MathHelper.ToRadians(90f) + num6;
										particleSp5.scale = RotateVectorAroundPoint(particleSp5.scale, Vector2.Zero, particleSp5.angle + MathHelper.ToRadians((float)(m * 90)));
										particleSp5.scaleadd = RotateVectorAroundPoint(particleSp5.scaleadd, Vector2.Zero, particleSp5.angle + MathHelper.ToRadians((float)(m * 90)));
										particleSp5.speed = RotateVectorAroundPoint(particleSp5.speed, Vector2.Zero, MathHelper.ToRadians((float)(m * 90)) + num6);
										particleSp5.deletetime /= 2;
										particleSp5.graphics.Y += 40;
										particleSp5.color = new Color(byte.MaxValue, byte.MaxValue, (byte)100);
									}
								}
								for (int num9 = (int)(num7 * 4f); num9 < 10; num9++)
								{
									// Hit points spread outward along each arm; the reach grows
									// with strength squared and grows further after num5 passes
									// 70.
									Vector2 vector = position + AngleToVector(MathHelper.ToRadians((float)(m * 90)) + num6) * (float)num9 * num7 * num7 * (5f + Math.Max((float)(num5 - 70) / 30f, 0f) * 5f);
									if (isPlayerControlled)
									{
										CollisionRadiusEnemy(vector, 40, 100, shotid, new[]
										{
											-1
										}, true, 4f, Vector2.Zero, 1f, true, null, typeof(GigaDengrahx));
									}
									else if (player.enemycontrolling == null || !(player.enemycontrolling is GigaDengrahx))
									{
										CollisionRadiusPlayer(vector, 30, 15f, false, -1, owner);
									}
								}
							}
							if (num5 >= 90)
							{
								delete = true;
							}
						}
					}
				}
			}

			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
			{
				if (!super)
				{
					DrawBasicLooped(spriteBatch, shottexture, position + AngleToVector((float)frame / -4f) * 10f * size, new Rectangle(256, 832, 128, 128), 0f, new Vector2(size), Color.White);
				}
			}

			public override void DrawTrail(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 positionadd)
			{
				Draw(spriteBatch, texture, shottexture);
			}
		}
	}
}
