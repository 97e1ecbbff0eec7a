/*
 * Simulates a falling fire shot that explodes on terrain, vines, the play floor or a target, plus
 * a variant flagged super that instead swells into a four-armed blast. The constructor sets
 * gravity and can emit a muzzle flame fan. Update moves the shot only until collided is set, runs
 * terrain, vine, floor and target checks, and emits trail particles. Once collided, a normal shot
 * detonates in that one Update, while a super shot runs a timed sequence driven by frame. Draw
 * shows only normal shots; super shots are seen only through their particles.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
namespace kitty
{
	public partial class Main
	{
		public class Cannonball : EnemyShot
		{
			/// <summary>
			/// Stays true until the first Update with no terrain or vine contact; while it is true
			/// those contacts are cancelled, so a shot spawned inside a wall can pass out of it
			/// before exploding. FortressVirs shots clear it at once and explode on first contact.
			/// </summary>
			private bool startedinwall = true;

			private float size;

			/// <summary>
			/// Normal shots advance it every Update for the sprite wobble; super shots leave it at
			/// 0 until impact, so frame == 0 marks their first collided Update.
			/// </summary>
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
					// The flame fan has 40*size particles (40 for size 1, 20 for size 0.5), spread
					// up to 40*size to either side of the line of travel and blown backward, all
					// rotated to the firing angle.
					float angle = AngleTo(Vector2.Zero, speed);
					for (int i = 0; (float)i < 40f * size; i++)
					{
						float spread = RandUnit();
						ParticleSp flame = new ParticleSp(ParticleSpType.Fire);
						flame.position = position + RotateVectorAroundPoint(new Vector2(0f, spread * 40f * size), Vector2.Zero, angle);
						flame.speed = RotateVectorAroundPoint(new Vector2((float)rand.NextDouble() * -10f, spread * 3f) * size, Vector2.Zero, angle);
						flame.scale = Vector2.One * 2f * size;
						flame.deletetime = rand.Next(10, 20);
						flame.scaleadd = new Vector2(0f, flame.scale.Y / (float)flame.deletetime);
						flame.angle = AngleTo(Vector2.Zero, flame.speed);
						if (this.super)
						{
							// Super flames shift the particle graphics offset by 40 and take a red
							// tint instead of the owner's custom fire color.
							flame.graphics.Y += 40;
							flame.color = new Color(byte.MaxValue, (byte)100, (byte)100);
						}
						else if (owner.UseCustomFireColor())
						{
							flame.SetFireColor(owner.FireColor());
						}
					}
				}
				shotid = NewShotID();
				this.owner = owner;
				Init();
			}

			public override void Update()
			{
				if (!super)
				{
					frame++;
				}
				if (!collided)
				{
					// base.Update is skipped once collided, so an exploding shot stays where it
					// hit.
					base.Update();
				}
				// Out of bounds means more than 128 below the play area in fixed levels, or more
				// than 128 below the visible bottom edge when the level loops vertically.
				if ((float)position.Y > (float)playheight + 128f && !loopvertically)
				{
					delete = true;
				}
				if ((float)position.Y > (float)screenheight / camerazoom + cameray + 128f && loopvertically)
				{
					delete = true;
				}
				// Samples terrain on rings from 60*size down in steps of 10, ten points each: size
				// 1 gives radii 60, 50 … 10, so 60 checks. Point i sits at i*(36+frame) degrees,
				// so the points are evenly spaced at frame 0 and land differently on later frames.
				for (int ringradius = (int)(size * 60f); ringradius > 0; ringradius -= 10)
				{
					for (int i = 0; i < 10; i++)
					{
						if (TerrainCheckCamera(position + AngleToVector((float)i * MathHelper.ToRadians((float)(36 + frame))) * (float)ringradius))
						{
							collided = true;
						}
					}
				}
				if (BurnVines(position, 30f))
				{
					collided = true;
				}
				// This runs after the terrain and vine checks and before the floor check, so
				// startedinwall only ever cancels terrain and vine contacts, never the floor.
				if (!collided)
				{
					startedinwall = false;
				}
				if (collided && startedinwall)
				{
					collided = false;
				}
				if (!loopvertically && position.Y > (float)playheight - screenbottomthreshold)
				{
					collided = true;
				}
				// Normal shots are marked for deletion here but still run the detonation below in
				// this same Update.
				if (collided && !super)
				{
					delete = true;
				}
				if (!collided)
				{
					// Shots fired by the player test enemies within 60*size; enemy shots test the
					// player within 45*size, and only a result of 2 counts as a hit.
					if (isPlayerControlled && CollisionRadiusEnemy(position, (int)(60f * size), 100, shotid, new int[0], true, 0f, Vector2.Zero) != 0)
					{
						collided = true;
					}
					if (!isPlayerControlled && !player.projectileimmune && CollisionRadiusPlayer(position, (int)(45f * size), 15f, owner) == 2)
					{
						collided = true;
					}
					// Three trail flames per Update while in flight: on a ring of radius 50*size
					// around normal shots, at the centre of super ones. Each flame has a 3 in 4
					// chance of layer 0, otherwise a gray tint that the super or custom color
					// below can override.
					for (int j = 0; j < 3; j++)
					{
						ParticleSp trail = new ParticleSp(ParticleSpType.Fire);
						float trailangle = RandAngle();
						if (super)
						{
							trail.position = position;
						}
						else
						{
							trail.position = position + AngleToVector(trailangle) * 50f * size;
						}
						trail.speed = AngleToVector(trailangle) * 1f * size;
						trail.deletetime = rand.Next(30, brickheight);
						trail.scale = new Vector2(1f, 4f) * size;
						trail.scaleadd = new Vector2(3 / trail.deletetime, 0f) * size;
						trail.angle = trailangle;
						trail.deletetime /= 2;
						if (rand.Next(0, 4) > 0)
						{
							trail.layer = 0;
						}
						else
						{
							trail.color = Color.Gray;
						}
						if (super)
						{
							trail.graphics.Y += 40;
							trail.color = new Color(byte.MaxValue, (byte)100, (byte)100);
						}
						else if (owner.UseCustomFireColor())
						{
							trail.SetFireColor(owner.FireColor());
						}
					}
				}
				// Super shots emit one glow flame per Update while size is above 0: blue and 20%
				// larger in flight, yellow with a shorter life after impact. From frame 80 after
				// impact size is 0, which ends the glow.
				if (super && size > 0f)
				{
					ParticleSp glow = new ParticleSp(ParticleSpType.Fire);
					RandAngle();
					glow.position = position;
					glow.speed = speed;
					if (collided)
					{
						glow.deletetime = 10;
					}
					else
					{
						glow.deletetime = 20;
					}
					glow.deletespeed = 0.2f;
					glow.scale = new Vector2(5f, 5f) * size;
					glow.scaleadd = new Vector2(3 / glow.deletetime, -5f / (float)glow.deletetime) * size;
					glow.angle = RandAngle();
					glow.deletetime /= 2;
					glow.graphics.Y += 40;
					if (!collided)
					{
						glow.color = new Color(100, (byte)100, byte.MaxValue);
						glow.scale *= 1.2f;
						glow.scaleadd *= 1.2f;
					}
					else
					{
						glow.color = new Color(byte.MaxValue, byte.MaxValue, (byte)100);
					}
				}
				if (collided)
				{
					if (!super)
					{
						if (!isPlayerControlled)
						{
							// Enemy-fired shots shrink to 80% before the blast radii are taken, so
							// size 1 gives a player radius of 136 instead of 170 and a terrain
							// radius of 160 instead of 200.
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
						if (!(owner is FortressVirs))
						{
							DestroyTerrainCircle(position, (int)(200f * size), 10f, 2);
						}
						ShakeScreen(30, 10f);
						BigExplosion(position, 30, 0.2f, 0.5f * size, Color.Red);
						for (int k = 0; k < 20; k++)
						{
							ParticleSp blastflame = new ParticleSp(ParticleSpType.Fire);
							float blastangle = RandAngle();
							blastflame.position = position;
							blastflame.deletetime = rand.Next(10, 30);
							blastflame.scale = new Vector2((float)rand.NextDouble() * 0.5f + 0.5f, 1f) * 20f * size;
							blastflame.scaleadd = new Vector2(-blastflame.scale.X / (float)blastflame.deletetime, 0f);
							blastflame.angle = blastangle;
							blastflame.deletespeed = 1f / (float)blastflame.deletetime;
							if (owner.UseCustomFireColor())
							{
								blastflame.SetFireColor(owner.FireColor());
							}
						}
					}
					else
					{
						// frame is still 0 only on the impact Update, so this full blast fires
						// once and uses the size the shot had in flight; later Updates deal the
						// smaller, size-scaled damage in the else branch.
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
								ParticleSp bloomflame = new ParticleSp(ParticleSpType.Fire);
								float bloomangle = RandAngle();
								bloomflame.position = position;
								bloomflame.deletetime = rand.Next(5, 10);
								bloomflame.scale = new Vector2((float)rand.NextDouble() * 0.5f + 0.5f, 1f) * 20f;
								bloomflame.scaleadd = new Vector2(-bloomflame.scale.X / (float)bloomflame.deletetime, 0f);
								bloomflame.angle = bloomangle;
								bloomflame.deletespeed = 1f / (float)bloomflame.deletetime;
								bloomflame.graphics.Y += 40;
								bloomflame.color = new Color(byte.MaxValue, (byte)100, byte.MaxValue);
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
						// armphase is the arm phase, starting 30 frames after impact. Arms run while
						// it is under 90, so the shot is deleted at frame 120.
						int armphase = frame - 30;
						// Size follows sin(270*frame/80 degrees)+1 and is then pushed away from 1
						// by 0.3*(size²-size). Frame 27 gives about 2, then 2.6; frame 53 gives
						// about 1.03; frame 79 gives nearly 0. From frame 80 size is 0, so the
						// size-scaled damage above drops to nothing and only the arm hit points
						// remain.
						if (frame < 80)
						{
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
						// 45 degrees in radians, so the four arms point diagonally.
						float armoffset = 0.7853982f;
						if (armphase >= 0)
						{
							// The arm strength ramps smoothly from 0 to 2 over 80 frames of armphase.
							float armstrength = (float)Math.Sin((double)MathHelper.ToRadians(180f * Math.Min((float)armphase / 80f, 1f) - 90f)) + 1f;
							// The explosion sound plays every 6 frames during the ramp, at a level
							// that follows armstrength (1 at armphase 40), with the third argument
							// sweeping from -1 to 1.
							if (armstrength > 0f && frame % 6 == 0 && armphase < 80)
							{
								Sound.Play("explode", armstrength, (float)armphase / 80f * 2f - 1f, true, position);
							}
							// Four arms at 45, 135, 225 and 315 degrees. Flames stop at armphase
							// 70; before that each arm emits armstrength*3 flames, rounded up, so
							// 3 at armphase 40.
							for (int m = 0; m < 4; m++)
							{
								if (armphase < 70)
								{
									for (int n = 0; (float)n < armstrength * 3f; n++)
									{
										ParticleSp armflame = new ParticleSp(ParticleSpType.Fire);
										float randomangle = RandAngle();
										armflame.position = position + AngleToVector(RandAngle()) * RandUnit() * 20f * armstrength;
										armflame.speed = new Vector2(0f, -7f * armstrength);
										armflame.deletetime = 10;
										armflame.scale = new Vector2(3f, 5f);
										armflame.scaleadd = new Vector2(-3 / armflame.deletetime, 3 / armflame.deletetime) * armstrength;
										armflame.angle = (float)rand.Next(0, 4) * MathHelper.ToRadians(90f) + armoffset;
										armflame.scale = RotateVectorAroundPoint(armflame.scale, Vector2.Zero, armflame.angle + MathHelper.ToRadians((float)(m * 90)));
										armflame.scaleadd = RotateVectorAroundPoint(armflame.scaleadd, Vector2.Zero, armflame.angle + MathHelper.ToRadians((float)(m * 90)));
										armflame.speed = RotateVectorAroundPoint(armflame.speed, Vector2.Zero, MathHelper.ToRadians((float)(m * 90)) + armoffset);
										armflame.deletetime /= 2;
										armflame.graphics.Y += 40;
										armflame.color = new Color(byte.MaxValue, byte.MaxValue, (byte)100);
									}
								}
								// Steps start at (int)(armstrength*4), so inner points drop out as
								// the strength rises: at strength 2 only steps 8 and 9 remain. At
								// armphase 85 the factor is 4*(5+2.5)=30, putting those two points
								// 240 and 270 from the centre.
								for (int armstep = (int)(armstrength * 4f); armstep < 10; armstep++)
								{
									// Hit points spread outward along each arm; the reach grows
									// with strength squared and grows further after armphase passes
									// 70.
									Vector2 hitpoint = position + AngleToVector(MathHelper.ToRadians((float)(m * 90)) + armoffset) * (float)armstep * armstrength * armstrength * (5f + Math.Max((float)(armphase - 70) / 30f, 0f) * 5f);
									if (isPlayerControlled)
									{
										CollisionRadiusEnemy(hitpoint, 40, 100, shotid, new[]
										{
											-1
										}, true, 4f, Vector2.Zero, 1f, true, null, typeof(GigaDengrahx));
									}
									else if (player.enemycontrolling == null || !(player.enemycontrolling is GigaDengrahx))
									{
										CollisionRadiusPlayer(hitpoint, 30, 15f, false, -1, owner);
									}
								}
							}
							if (armphase >= 90)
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
					// Draws the 128-pixel sprite cell circling the shot's position at radius
					// 10*size, turning a quarter radian backward each frame.
					DrawBasicLooped(spriteBatch, shottexture, position + AngleToVector((float)frame / -4f) * 10f * size, new Rectangle(256, 832, 128, 128), 0f, new Vector2(size), Color.White);
				}
			}

			public override void DrawTrail(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 positionadd)
			{
				// The trail pass just redraws the body and ignores positionadd.
				Draw(spriteBatch, texture, shottexture);
			}
		}
	}
}
