/*
 * Burning debris that the mace slam rains from above the screen: each piece falls under its own
 * gravity, spins, trails fire, hurts the player and bounces off floors and walls. Update does the
 * physics and deletes the piece once it falls past the play area or the camera, and DrawSpecial
 * picks a red-tinted sprite that flickers.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;

namespace kitty
{
	public partial class Main : Game
	{
		public class MaszylgDebris : Enemy
		{
			/// <summary>
			/// Number of sprite variants; debristype is drawn from 0 to 11.
			/// </summary>
			int numtypes = 12;

			/// <summary>
			/// Starts true, so the first floor contact does not bounce and the piece keeps falling
			/// until it leaves the floor.
			/// </summary>
			bool collided = true;
			float collidedy;
			public MaszylgDebris(Vector2 spawnposition, Vector2 spawnspeed)
			{
				enemytype = debristype;
				position = spawnposition;
				speed = spawnspeed;
				diesfrombottom = false;
				diesfromtop = false;
				donotspawnitems = true;
				nokillincrement = true;
				isBullet = true;
				angle = Main.RandAngle();
				spin = Main.RandUnit() / 15f;
				redframe = Main.rand.Next(0, 1000);
				// Gravity per tick, from 0.05 to 0.09.
				acceleration = 0.05f + (float)Main.rand.NextDouble() * 0.04f;
				random = Main.rand.Next(0, 3);
				processoffscreen = true;
				hitpoints = 6;

				// Init runs before the variant is chosen, so the hue offset of 0.2 per variant is
				// added to the random hue afterward.
				Init();
				debristype = Main.rand.Next(0, numtypes);
				GetRandomHue();
				randomhue += debristype * 0.2f;

				Main.enemies.Add(this);
			}

			public override void Init()
			{
				base.Init();
			}
			public override void Spawning()
			{
				spawning = false;
			}
			public override void Death()
			{
				base.Death();
			}
			public override void DeSpawning()
			{
				spawning = false;
			}

			float acceleration;
			float angle;
			float spin;
			int debristype;

			Texture2D sprite;
			Rectangle rect;

			int redframe;
			int random;

			public override void Update()
			{
				if (frame % 3 == 0)
				{
					ParticleSp p = new ParticleSp(ParticleSpType.Fire);
					p.position = position;
					p.layer = 0;
					p.speed = Main.AngleToVector(Main.RandAngle()) * (float)Main.rand.NextDouble() * 1;
					p.scale = new Vector2(0.8f);
					p.deletetime = 4;
					p.scaleadd = new Vector2(0.01f, -0.8f / Main.rand.Next(10, 20));
					p.angle = Main.AngleTo(Vector2.Zero, speed);
				}

				angle += spin;
				speed.Y += acceleration;

				// Harm and terrain checks wait until the piece is 10 px below its last bounce
				// height, so it cannot collide again right after bouncing.
				if(position.Y > collidedy + 10)
					CollisionRadiusPlayer(position, 15, 5, this);

				if (position.Y > collidedy + 10)
				{
					// Floor contact 16 px below: the bounce gives speed -1 once, and the flag
					// stops repeats until the piece is free again.
					if (TerrainCheckCamera(position + new Vector2(0, 16)))
					{
						if (!collided)
						{
							speed.Y = -1;
							collidedy = position.Y;
							spin = RandUnit() / 15f;
							collided = true;

							Sound.Play("crash", 0.5f, 0, true, position);
						}
					}
					else if(!TerrainCheckCamera(position))
					{
						// When not embedded, probes 16 px to each side; hitting a wall sends it
						// back the other way and cancels any rise.
						collided = false;
						for (int o = -1; o <= 1; o += 2)
						{
							if (Main.TerrainCheckCamera(position + new Vector2(o * 16, 0)))
							{
								collided = true;

								Sound.Play("crash", 0.5f, -0.1f, true, position);

								speed.X = Math.Abs(speed.X) * -o;
								spin = RandUnit() / 15f;
								collidedy = position.Y;

								if (speed.Y < 0)
									speed.Y = 0;
							}
						}
					}
					else
						collided = false;
				}

				redframe++;

				// Deleted below the play area, or below the camera's bottom edge plus 20 px in
				// looping levels.
				if (position.Y > Main.playheight + 20 && !Main.loopvertically)
					delete = true;
				if (position.Y > Main.cameray + Main.screenheight + 20 && Main.loopvertically)
					delete = true;

				base.Update();
			}
			public override void Delete()
			{
				base.Delete();



			}
			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
			}

			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Microsoft.Xna.Framework.Matrix cameramatrix, bool isInBackground)
			{
				spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
				enemyEffect.Begin();
				enemyEffect.CurrentTechnique.Passes[0].Begin();

				float scale = 1;
				// The sprite cell is chosen once, on the first draw.
				if (sprite == null)
				{
					switch (debristype)
					{
						case 0:
							sprite = texture[0];
							rect = new Rectangle(0, 0, 64, 64);
							break;
						case 1:
							sprite = texture[0];
							rect = new Rectangle(64, 64, 64, 64);
							break;
						case 2:
							sprite = texture[0];
							rect = new Rectangle(320, 128 * random, 64, 64);
							break;
						case 3:
							sprite = texture[1];
							rect = new Rectangle(0, 0, 70, 80);
							break;
						case 4:
							sprite = texture[1];
							rect = new Rectangle(0, 375, 70, 80);
							break;
						case 5:
							sprite = texture[3];
							rect = new Rectangle(576, 475, 96, 95);
							break;
						case 6:
							sprite = texture[3];
							rect = new Rectangle(0, 838, 65, 70);
							break;
						case 7:
							sprite = texture[3];
							rect = new Rectangle(0, 765, 65, 70);
							break;
						case 8:
							sprite = texture[13];
							rect = new Rectangle(901, 196, 52, 56);
							break;
						case 9:
							sprite = texture[20];
							rect = new Rectangle(280, 576, 90, 58);
							break;
						case 10:
							sprite = texture[27];
							rect = new Rectangle(128, 0, 64, 64);
							break;
						case 11:
							sprite = texture[11];
							rect = new Rectangle(0, 0, 0, 0);
							break;
					}
				}
				// Variant 11 animates over 20 cells in rows of 12 starting at y 832: frame 13 uses
				// cell (64, 896).
				if (debristype == 11)
				{
					int f = frame % 20;
					rect = new Rectangle(f % 12 * 64, 832 + f / 12 * 64, 64, 64);
					scale = 0.75f;
				}

				Color color = Color.Red;
				// Flickers for 3 of every 9 ticks; the random start of redframe keeps the pieces
				// out of step.
				if (redframe % 9 < 3)
					color.A = 70;

				DrawBasic(spriteBatch, sprite, position, rect, angle, Vector2.One * scale, color);

				enemyEffect.CurrentTechnique.Passes[0].End();
				enemyEffect.End();
				spriteBatch.End();
			}
		}
	}
}
