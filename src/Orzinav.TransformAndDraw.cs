/*
 * Turns an Orzinav or Harvester enemy into its transformed state and draws it. Transform refills
 * and raises hit points, multiplies score and, for the Harvester, sets the weapon and ammo it will
 * drop. AnimateFlame is static and rebuilds the vertex arrays of two flame particles from
 * position, transform progress, death progress and the held pickup, taking tints from GetColor.
 * Draw and DrawInEditor both go through DrawBase, which places lantern, arm or scythe, body or
 * death pieces from atlas texture 40. DrawSpecial adds cutscene and additive glow passes on top,
 * and returns early while dead or while another Orzinav holds the cutscene.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;


namespace kitty
{
	public partial class Main
	{
		public partial class Orzinav : Enemy
		{
			/// <summary>
			/// The enemytype values: 0 the Orzinav, 1 the Harvester.
			/// </summary>
			enum EnemyType { Orzinav, Harvester }
			/// <summary>
			/// Weapon ids an absorbed pickup can carry (powerupnum). 19 and above are the rare ones
			/// an absorb can turn into, and 23 is the Harvester's scythe, the drop it gives.
			/// </summary>
			enum DropItem { Empty, PlusEnergy, FireSpeed, Speed, Health, LightningCore, FireBoost, Counter, Ice, EnergyCore, PinkJellyBoost = 19, Harvester = 23, Orzinav }
			/// <summary>
			/// Hit points refill to the new maximum of 215. Each call multiplies score by 5 again,
			/// so a score of 40 becomes 200 after one call and 1000 after two.
			/// </summary>
			public void Transform(bool sound)
			{
				aurasize = 2;
				hitpointmax = 215;
				score = score * 5;
				hitpoints = hitpointmax;
				transformed = true;
				transformanim = 0;
				if (sound)
				{
					Sound.Play("demonblast", 1, 0, true, position);
					Sound.Play("demonblast", 1, -1, true, position);
					Sound.Play("flame", 1, -1, true, position);
				}
				else
				{
					// Without sound, transformanim starts at 300 instead of counting up from 0, so
					// the tests on transformanim in DrawBase see a finished transform at once.
					transformanim = 300;
				}

				// Outside Mission mode a Harvester always drops its scythe, with random ammo: half
				// the time a third of maxammo, a quarter of the time half, a quarter of the time
				// all. With maxammo 90 that is 30, 45 or 90.
				if (enemytype == (int)EnemyType.Harvester && gamemode != GameMode.Mission)
				{
					willdropweapon = true;
					weapondrop = (int)DropItem.Harvester;
					if (rand.Next(0, 2) == 0)
					{
						ammodrop = maxammo / 3;
					}
					else if (rand.Next(0, 2) == 0)
					{
						ammodrop = maxammo / 2;
					}
					else
					{
						ammodrop = maxammo;
					}
				}
				// In Mission mode nodropharvester suppresses the drop; otherwise ammodrop keeps
				// any earlier value but is raised to at least a sixth of maxammo, for example 15
				// of 90.
				if (enemytype == (int)EnemyType.Harvester && gamemode == GameMode.Mission && !nodropharvester)
				{
					weapondrop = (int)DropItem.Harvester;
					willdropweapon = true;
					if (ammodrop < maxammo / 6)
					{
						ammodrop = maxammo / 6;
					}
					if (gamemode != GameMode.Mission && ammodrop < maxammo / 2)
					{
						ammodrop = maxammo / 2;
					}
				}
			}
			/// <summary>
			/// Flags both flame particles, the chain's particle and the chain itself for deletion
			/// before the base cleanup runs.
			/// </summary>
			public override void Delete()
			{
				flamefg.delete = true;
				flamebg.delete = true;
				chain.particle.delete = true;
				chain.delete = true;
				base.Delete();
			}
			/// <summary>
			/// Fills 36 vertices in each particle: t=0 writes flamebg and t=1 flamefg, each with
			/// two layers (h), two mirrored sides and three triangles, at index side*9 + h*18 plus
			/// 0 to 8.
			/// </summary>
			public static void AnimateFlame(ref Particle3D flamebg, ref Particle3D flamefg, bool isHarvester, Vector2 position, float transformpercent, bool transformed, float deathpercent, float flamesize, int frame, int powerupnum)
			{
				{
					// The caller passes world position; both particles share the zoomed position.
					flamebg.position = position * camerazoom;
					flamefg.position = flamebg.position;
					Color c1 = Color.White;
					Color c2 = Color.White;
					Color c3 = Color.White;
					Color c4 = Color.White;
					Color c5 = Color.White; //the bottom one
					// The Harvester gets a subtractive foreground and fixed magenta and cyan
					// corner colors; otherwise an untransformed flame cycles hue once per 300
					// frames and a transformed one takes GetColor of the pickup.
					if (isHarvester)
					{
						flamefg.color = new Color((byte)100, (byte)200, (byte)200);
						flamefg.subtract = true;
						flamebg.color = Color.White;
						c1 = new Color(1f, 0f, 1f);
						c2 = new Color(0f, 1f, 1f);
						c3 = new Color(0f, 1f, 1f);
						c4 = c1;
					}
					else if (!transformed)
					{
						flamebg.color = HSV(frame / 300f, 1f, 1f, 1f);
					}
					else
					{
						flamebg.color = GetColor(powerupnum);
					}
					byte alpha;
					// The death fade reaches zero at deathpercent 2/3. Outside Mission mode the
					// flame also fades within 80 units of either screen edge: at X=20 and no
					// death, alpha is 20/80*255, truncated to 63.
					if (gamemode == GameMode.Mission)
					{
						alpha = (byte)(255f * Math.Max(1f - deathpercent * 1.5f, 0));
					}
					else
					{
						alpha = (byte)(Math.Min(Math.Min(Math.Abs(flamebg.position.X), Math.Abs(screenwidth / camerazoom - flamebg.position.X)), 80) / 80f * 255f * Math.Max(1f - deathpercent * 1.5f, 0));
					}
					flamebg.color.A = alpha;
					flamefg.color.A = alpha;
					c1.A = alpha;
					c2.A = alpha;
					c3.A = alpha;
					c4.A = alpha;
					// The Harvester's background is reset to opaque white after the shared alpha
					// step, so only its foreground and corner colors fade.
					if (isHarvester)
					{
						flamebg.color = Color.White;
					}
					// A fixed seed yields the same phase offsets every call, so each vertex waves
					// smoothly with frame instead of jumping.
					var rand = new Random(0);
					for (int h = 0; h < 2; h++)
					{
						// Base size grows from 0.3 to 1.2 times flamesize as transformpercent goes
						// from 0 to 1.
						float size = 0.3f + transformpercent * 0.9f;
						size *= flamesize;
						int framewid = 40;
						float timer;
						// Layer 1 loops every 60 frames with half-width frames and runs backwards
						// once timer is flipped; layer 0 loops every 72. The Harvester runs both
						// 1.8 times faster with frames 1.5 times wider.
						if (h == 1)
						{
							timer = (float)frame / 60;
							framewid = 20;
						}
						else
						{
							timer = (float)frame / 72;
						}
						if (isHarvester)
						{
							framewid = (int)(framewid * 1.5f);
							timer *= 1.8f;
						}
						timer %= 1;
						if (h == 1)
						{
							timer = 1f - timer;
						}
						// Atlas pixel coordinates divided by 1024 give texture coordinates; timer
						// shifts the strip by up to 128 pixels. With timer 0.5, tex1.X is
						// 448/1024.
						Vector2 tex0 = new Vector2(384 + (int)(timer * 128) + framewid * 4, 385) / 1024; //2.5
						Vector2 tex1 = new Vector2((int)(384 + timer * 128), 385) / 1024; //1
						Vector2 tex2 = new Vector2(384 + (int)(timer * 128) + framewid / 2, 511) / 1024; //0.5
						if (h == 1)
						{
							Vector2 tex = tex0; tex0 = tex1; tex1 = tex;
						}
						for (int t = 0; t < 2; t++)
						{
							Vector3 v1 = new Vector3(0, (float)Math.Sin(rand.NextDouble() * Math.PI * 2 + frame / 30f) * 20f, 0); //2.5 left one
							Vector3 v2 = new Vector3(0, 70 + (float)Math.Sin(rand.NextDouble() * Math.PI * 2 + frame / 25f) * 20f, 0); //1 top
							if (isHarvester)
							{
								v2.Y += 10;
							}
							Vector3 v3 = new Vector3(60, 50 + (float)Math.Sin(rand.NextDouble() * Math.PI * 2 + frame / 20f) * 20f + (1 - transformpercent) * -30, 0); //0.5 middle right
							Vector3 v4 = new Vector3(60 + (1 - transformpercent) * 10, -50 + (float)Math.Sin(rand.NextDouble() * Math.PI * 2 + frame / 20f) * 20f, 0); //0
							Vector3 v5 = new Vector3(0, -100 + (float)Math.Sin(rand.NextDouble() * Math.PI * 2 + frame / 30f) * 20f, 0); //1.5 bottom
							// flamesize above 1 pulls the top vertex toward height 100, fully at
							// flamesize 4; flamesize 2.5 gives pct 0.5.
							float pct = MathHelper.Clamp(flamesize - 1, 0, 3) / 3;
							if (pct > 0)
							{
								v2 = Vector3.Lerp(v2, new Vector3(0, 100, 0), pct);
							}
							// size carries over from t=0 into t=1, so with powerupnum 19 or above
							// the background is 1.5 and the foreground 1.35 times base; a
							// Harvester without such a pickup uses 1.5 for both.
							if (t == 0)
							{
								if (powerupnum >= (int)DropItem.PinkJellyBoost || isHarvester)
								{
									size *= 1.5f;
								}
							}
							if (t == 1)
							{
								if (powerupnum >= (int)DropItem.PinkJellyBoost)
								{
									size *= 0.9f;
								}
							}
							Particle3D pt;
							if (t == 0)
							{
								pt = flamebg;
							}
							else
							{
								pt = flamefg;
							}
							bool addFadeout = true;
							Color fc = flamefg.color;
							// Each side is a fan of three triangles sharing v1, with texture X
							// stepping by framewid after the first two; negating v3.X and v4.X
							// after the first side mirrors the second.
							for (int side = 0; side < 2; side++)
							{
								pt.vertices[0 + side * 9 + h * 18] = new VertexPositionColorTexture(v1 * size, addFadeout ? c3 : fc, tex2);
								pt.vertices[1 + side * 9 + h * 18] = new VertexPositionColorTexture(v2 * size, addFadeout ? c4 : fc, tex0);
								pt.vertices[2 + side * 9 + h * 18] = new VertexPositionColorTexture(v3 * size, addFadeout ? c4 : fc, tex1);
								tex0.X += framewid;
								tex1.X += framewid;
								tex2.X += framewid;

								pt.vertices[3 + side * 9 + h * 18] = new VertexPositionColorTexture(v1 * size, addFadeout ? c3 : fc, tex2);
								pt.vertices[4 + side * 9 + h * 18] = new VertexPositionColorTexture(v3 * size, addFadeout ? c4 : fc, tex0);
								pt.vertices[5 + side * 9 + h * 18] = new VertexPositionColorTexture(v4 * size, addFadeout ? c2 : fc, tex1);
								tex0.X += framewid;
								tex1.X += framewid;
								tex2.X += framewid;

								pt.vertices[6 + side * 9 + h * 18] = new VertexPositionColorTexture(v1 * size, addFadeout ? c3 : fc, tex2);
								pt.vertices[7 + side * 9 + h * 18] = new VertexPositionColorTexture(v4 * size, addFadeout ? c2 : fc, tex0);
								pt.vertices[8 + side * 9 + h * 18] = new VertexPositionColorTexture(v5 * size, addFadeout ? c1 : fc, tex1);

								v3.X *= -1; v4.X *= -1;
							}
							// The four per-side steps minus two leave a net shift of two frame
							// widths plus 256 pixels, so the foreground samples a strip further
							// right than the background.
							tex0.X -= framewid * 2;
							tex1.X -= framewid * 2;
							tex2.X -= framewid * 2;
							tex0.X += 256;
							tex1.X += 256;
							tex2.X += 256;
						}
					}
				}
			}
			float GetDirection()
			{
				return directionfloat;
			}
			/// <summary>
			/// A direction of 1 gives -190 degrees, 0 gives -90 and -1 gives 10.
			/// </summary>
			float GetHandAngle()
			{
				return MathHelper.ToRadians(-90 - 100 * GetDirection());
			}
			/// <summary>
			/// For the Orzinav the shoulder sits 31 to 49 units along +Y from position (31 at ±90
			/// degrees, 49 at 0 or 180) and the hand is 65 units from it, opposite the angle's
			/// vector; the Harvester's hand is fixed 50 along +Y.
			/// </summary>
			Vector2 GetHandPos()
			{
				if (enemytype == (int)EnemyType.Orzinav)
				{
					var shoulder = position + new Vector2(0, 40) + new Vector2(0, 9 - 18 * Math.Abs((float)Math.Sin(GetHandAngle())));
					return shoulder - AngleToVector(GetHandAngle()) * 65;
				}
				return position + new Vector2(0, 50);
			}
            /// <summary>
            /// Ids with no case, such as 10 to 18 or 20 to 22, give black.
            /// </summary>
            public static Color GetColor(int powerupnum)
            {
                switch (powerupnum)
                {
                    case (int)DropItem.Empty: return new Color((byte)200, (byte)150, (byte)100);
                    case (int)DropItem.PlusEnergy: return new Color((byte)255, (byte)255, (byte)255);
                    case (int)DropItem.FireSpeed: return new Color((byte)255, (byte)0, (byte)0);
                    case (int)DropItem.Speed: return new Color((byte)255, (byte)0, (byte)255);
                    case (int)DropItem.Health: return new Color((byte)0, (byte)0, (byte)255);
                    case (int)DropItem.LightningCore: return new Color((byte)255, (byte)255, (byte)0);
                    case (int)DropItem.FireBoost: return new Color((byte)0, (byte)255, (byte)0);
                    case (int)DropItem.Counter: return new Color((byte)255, (byte)128, (byte)0);
                    case (int)DropItem.Ice: return new Color((byte)0, (byte)255, (byte)255);
                    case (int)DropItem.EnergyCore: return new Color((byte)255, (byte)150, (byte)200);
                    case (int)DropItem.PinkJellyBoost: return new Color((byte)255, (byte)0, (byte)128);
                    case (int)DropItem.Harvester: return new Color((byte)255, (byte)150, (byte)0);
                    case (int)DropItem.Orzinav: return new Color((byte)255, (byte)0, (byte)0);
                    default: return Color.Black;
                }
            }
			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
				DrawBase(spriteBatch, texture, shottexture, font, 1);
			}
			/// <summary>
			/// size scales the body and Harvester parts for editor previews. spawnframe stretches
			/// sprites from width 0 and height 8 at frame 0 to 1 by 1 at frame 20.
			/// </summary>
			void DrawBase(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font, float size)
			{
				// Each draw points the chain and flame particles at atlas texture 40, skipping
				// whichever is null.
				if (chain != null)
				{
					chain.particle.texture = texture[40];
				}
				if (flamebg != null)
				{
					flamebg.texture = texture[40];
				}
				if (flamefg != null)
				{
					flamefg.texture = texture[40];
				}

				float fwd = GetDirection();
				if (transformed)
				{
					var angle = GetHandAngle();
					var armpos = position + new Vector2(fwd * 15, 40);
					GetHandPos();
					if (!lanternshattered)
					{
						if (enemytype == (int)EnemyType.Orzinav)
						{
							float scale = chain.width;
							// A dead Orzinav's lantern scale moves 70% of the way from the chain
							// width toward 1.
							if (dead)
							{
								scale = MathHelper.Lerp(scale, 1, 0.7f);
							}
							DrawBasic(spriteBatch, texture[40], position + lanternpos - AngleToVector(lanternangle) * 24, new Rectangle(512 - 256 + 51, 440, 512 - 469, 50), lanternangle - (float)Math.PI / 2, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * scale, new Color(1, 0, 0, GetColorChangeAlpha()), 0, new Vector2(21, 4));
						}
						else
						{
							DrawBasic(spriteBatch, texture[40], position + lanternpos - AngleToVector(lanternangle) * 24, new Rectangle(512 - 256 + 103 - 256 + 256, 460, 512 - 492, 33), lanternangle - (float)Math.PI / 2, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * chain.width, new Color(1, 0, 0, GetColorChangeAlpha()), 0, new Vector2(10, 7));
						}
					}
					if (enemytype == (int)EnemyType.Orzinav)
					{
						DrawBasic(spriteBatch, texture[40], armpos, new Rectangle(512 - 256 + 54, 390, 577 - 510, 26), angle, new Vector2(1, 1 - deathpercent * 4), new Color(1, 0, 0, GetColorChangeAlpha()), 0, new Vector2(64, 13));
					}
					else
					{
						// The scythe shows as direction leaves zero: at |fwd| of 1/3 or more it
						// uses frame 0 at full height; at fwd 0 it uses frame 4 and is drawn 50
						// units lower.
						float scytheshowpct = Math.Min(Math.Abs(fwd) * 3f, 1);
						int sytheid = 4 - (int)Math.Round(scytheshowpct * 4);
						int sign = Math.Sign(fwd);
						var randomTurbulence = Vector2.Zero;
						{
							// Seeding with frame/2 keeps the 1.2-unit jitter for two frames at a
							// time; a full charge triples it.
							var rand = new Random(frame / 2 * 43216); rand.Next(0, 256 * 256); rand.Next(0, 256 * 256);
							randomTurbulence = AngleToVector((float)rand.NextDouble() * (float)Math.PI * 2) * 1.2f;
							if (scythechargetime >= 1)
							{
								randomTurbulence *= 3;
							}
						}
						float from = 1.5f, to = -.5f;
						// Copy 0 is always drawn; copies 3 to 1 form a trail shown only while
						// scytheattacktimer is nonzero. While charging, rotation goes from 1.5 to
						// -0.5 as scythechargetime reaches 1.
						for (int i = 3; i >= 0; i--)
						{
							if (i == 0 || scytheattacktimer != 0)
							{
								float rot = from + Math.Min(scythechargetime, 1) * (to - from);
								float powerupsize = 1f;
								if (scytheattacktimer > 0)
								{
									if (i == 0)
									{
										rot = 1.5f;
									}
									else
									{
										// Copy i stops drawing once scytheattacktimer passes
										// i*7.5. At timer 15, copy 3 has pct 1 and rotation -1.5,
										// copy 2 has pct 0 and rotation 1.5, copy 1 is skipped,
										// and powerupsize is 1.375.
										float pct = (float)i - (float)scytheattacktimer * 4 / 30;
										if (pct < 0) continue;
										if (pct > 1) pct = 1;
										rot = from + pct * (to - from) * 1.5f;
									}
									powerupsize = 1.5f - scytheattacktimer / 120f;
								}
								// Rotation shrinks to zero as fwd nears 0; sign mirrors it for the
								// facing.
								rot *= Math.Abs(fwd);
								DrawBasic(spriteBatch, texture[40], 
									armpos + new Vector2(0, (1 - scytheshowpct) * 50) + randomTurbulence,
									new Rectangle(128 * sytheid, 776 , 128, 150), rot * sign,
									new Vector2(1, 1 - deathpercent * 4) * powerupsize, new Color(1, 0, 0, GetColorChangeAlpha()), fwd < 0 ? SpriteEffects.FlipHorizontally : 0, new Vector2(64 + -50 * sign, 71));
							}
						}
					}
				}
				if (enemytype == (int)EnemyType.Orzinav)
				{
                    Color c = new Color(1f, 1f, 1f);
                    // Negative powerupnum keeps the initial white; ids without a case also give
                    // white.
                    if (powerupnum >= 0)
                    {
                        switch (powerupnum)
                        {
                            case (int)DropItem.Empty: c = new Color(0f, 1f, 0f); break;
                            case (int)DropItem.PlusEnergy: c = new Color(1f, 1f, 1f); break;
                            case (int)DropItem.FireSpeed: c = new Color(1f, 0f, 0f); break;
                            case (int)DropItem.Speed: c = new Color(0f, 1f, 0f); break;
                            case (int)DropItem.Health: c = new Color(0f, 1f, 0f); break;
                            case (int)DropItem.LightningCore: c = new Color(1f, 0f, 1f); break;
                            case (int)DropItem.FireBoost: c = new Color(1, 0, .5f); break;
                            case (int)DropItem.Counter: c = new Color(1f, 1f, 1f); break;
                            case (int)DropItem.Ice: c = new Color(0f, 1f, 1f); break;
                            case (int)DropItem.EnergyCore: c = new Color(1f, 1f, 0f); break;
                            default: c = Color.White; break;
                        }
                    }
					// Horizontal speed tilts the sprite by up to 2/3 radian either way, on top of
					// a fixed 0.2.
					float vel = MathHelper.Clamp(speed.X, -2, 2) / 3;
					// 24 cells, 8 per row of 128 pixels, advancing every 4 frames; cell 13 is
					// column 5, row 1.
					int wframe = frame / 4 % 24;
					if (spawning) { wframe = 0; }
					DrawBasic(spriteBatch, texture[40], position + Vector2.Lerp(new Vector2(fwd * -10, -20) * size, new Vector2(0, 45), transformpercent), new Rectangle(wframe % 8 * 128, wframe / 8 * 128, 128, 128), vel + 0.2f, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * (0.5f + transformpercent * 0.5f) * spawnpercent * Math.Max(1f - deathpercent * 4, 0) * size, new Color(c, GetColorChangeAlpha()), 0, new Vector2(50, 20));
				}
				else
				{
					// The two parts spin opposite ways at one radian per 60 frames scaled by 1.4
					// and 1; while spawning they hold still.
					float spin = -(float)frame / 60;
					if (spawning) { spin = 0; }
					DrawBasic(spriteBatch, texture[40], position + new Vector2(fwd * -10 * (1 - transformpercent), 10 + transformpercent * 30), new Rectangle(67, 714, 58, 56), spin * 1.4f, Vector2.One * spawnpercent * Math.Max(1f - deathpercent * 4, 0) * size, Color.White);
					DrawBasic(spriteBatch, texture[40], position + new Vector2(10 * transformpercent + -20 * fwd * (1 - transformpercent), 20 + transformpercent * 30), new Rectangle(9, 671, 43, 42), -spin, Vector2.One * 0.7f * spawnpercent * Math.Max(1f - deathpercent * 4, 0) * size, Color.White);
					if (transformed)
					{
						DrawBasic(spriteBatch, texture[40], position + new Vector2(-10, 55), new Rectangle(3, 714, 58, 56), spin, Vector2.One * 0.5f * spawnpercent * Math.Max(1f - deathpercent * 4, 0), Color.White);
						DrawBasic(spriteBatch, texture[40], position + new Vector2(-2, 40), new Rectangle(9, 671, 43, 42), -spin * 2, Vector2.One * 0.7f * spawnpercent * Math.Max(1f - deathpercent * 4, 0), Color.White);
					}
				}

				// Untransformed or within 10 frames of transformanim, the body uses cell 4, or 5
				// at |direction| of 0.5 or more, at 70% scale; otherwise cell 2, or 3 below 0.5.
				int forwardframe = 2;
				float alpha = 1;
				if (!transformed || transformanim < 10)
				{
					forwardframe += 2;
					if (Math.Abs(GetDirection()) >= .5f)
					{
						forwardframe += 1;
					}
					alpha = .7f;
				}
				else
				{
					if (Math.Abs(GetDirection()) < .5f)
					{
						forwardframe = 3;
					}
				}

				if (!dead)
				{
					Color color = new Color(1, 0, 0, GetColorChangeAlpha());
					// The cutscene holder draws in plain red instead of with the color-change
					// alpha.
					if (CutsceneMaster == this)
					{
						color = Color.Red;
					}
					DrawBasic(spriteBatch, texture[40],
						position,
						new Rectangle(forwardframe * 128, 512 + 1 + 128 * enemytype + 0, 128, 128 + 128 - 128 + -2 + enemytype * 22), 0,
						new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * .9f * alpha * spawnpercent * size,
						color,
						fwd > 0 ? SpriteEffects.FlipHorizontally : 0);
				}
				else
				{
					// Four pieces sit at GetDeathPos; each spins by a fixed random amount from
					// deathseed, up to 8*deathpercent radians, and shrinks from deathpercent 0.2
					// until gone at 0.7.
					for (int i = 0; i < 4; i++)
					{
						Rectangle source;
						switch (i)
						{
							default:
							case 0: source = new Rectangle(1, 382, 63, 66); break;
							case 1: source = new Rectangle(64, 382, brickheight, 65); break;
							case 2: source = new Rectangle(67, 446, 54, 71); break;
							case 3: source = new Rectangle(2, 447, 47, 70); break;
						}
						// Transformed pieces come from 128 pixels right; Harvester pieces from 768
						// right and 128 down.
						if (transformed)
						{
							source.X += 128;
						}
						if (enemytype == (int)EnemyType.Harvester)
						{
							source.X += 128 * 6;
							source.Y += 128;
						}
						float addspin = (float)(new Random(deathseed + i * 4321).NextDouble() * 2 - 1) * 8 * deathpercent;
						float scale = alpha * spawnpercent * MathHelper.Clamp(1.4f - deathpercent * 2, 0, 1) * 1f;
						DrawBasic(spriteBatch, texture[40], GetDeathPos(i),
							source,
							addspin,
							new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * scale,
							new Color(1, 0, 0, GetColorChangeAlpha()), fwd > 0 ? SpriteEffects.FlipHorizontally : 0);
					}
				}
			}
			/// <summary>
			/// Each pass opens its own SpriteBatch and ends it before the next starts.
			/// </summary>
			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{
				if (dead)
				{
					return;
				}

				// The cutscene holder covers the screen with red that fades to black as
				// cutscenetimer runs 0 to 30, draws flames and itself through enemyEffectH, then
				// still falls through to the glow passes. Other Orzinavs add nothing during it.
				if (CutsceneMaster == this)
				{
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
					spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(1 - cutscenetimer / 30f, 0f, 0f, 1));
					spriteBatch.End();
					flamebg.Draw(effect3d, cameramatrix, spriteBatch, Vector2.Zero);
					flamefg.Draw(effect3d, cameramatrix, spriteBatch, Vector2.Zero);
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
					enemyEffectH.Begin();
					enemyEffectH.CurrentTechnique.Passes[0].Begin();
					Draw(spriteBatch, texture, shottexture, null);
					enemyEffectH.CurrentTechnique.Passes[0].End();
					enemyEffectH.End();
					spriteBatch.End();
				}
				else if (CutsceneMaster is Orzinav)
				{
					return;
				}

				// Untransformed glow is drawn at 70%, and all of it scales with spawnpercent.
				float scale = 1;
				if (!transformed)
				{
					scale = 0.7f;
				}
				scale *= spawnpercent;

				if (enemytype == (int)EnemyType.Orzinav)
				{
					spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
					int sign = Math.Sign(GetDirection());
					// Two additive glows cross-fade with facing: the side one at alpha
					// |direction|, the centered one at 1 - |direction|.
					DrawBasic(spriteBatch, texture[40], position + new Vector2(sign * 54, -22) * scale, new Rectangle(0, 1024 - 512 + 0, 256, 640 - 512), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * 0.9f * scale, new Color(1, 1, 1, Math.Max(0, Math.Abs(GetDirection()))), sign < 0 ? SpriteEffects.FlipHorizontally : 0);
					DrawBasic(spriteBatch, particlegraphics, position + new Vector2(0, -22) * scale, new Rectangle(256 + 0 + 1, 0 + 0 + 1, 318 + 1 - 1 - 256, 318 - 256), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * 0.9f * scale * 3, new Color(1, 1, 1, Math.Max(0, 1 - Math.Abs(GetDirection()))));
					spriteBatch.End();
				}
				if (powerupnum >= (int)DropItem.PinkJellyBoost || enemytype == (int)EnemyType.Harvester)
				{
					int forwardframe = 2;
					if (Math.Abs(GetDirection()) < .5f)
					{
						forwardframe = 3;
					}
					// ReverseSubtract turns the additive batch into darkening ghosts: three 15%
					// copies a third of a turn apart, circling at radius 15 about once per 126
					// frames. Add is restored after End so later passes blend normally.
					spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
					device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
					for (int i = 0; i < 3; i++)
					{
						DrawBasic(spriteBatch, texture[40],
							position + AngleToVector(i * (float)Math.PI * 2 / 3 + frame / 20f) * 15,
							new Rectangle(forwardframe * 128, 512 + 1 + 128 * enemytype + 0, 128, 128 + 128 - 128 + -2 + enemytype * 22), 0,
							new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * .9f * scale * spawnpercent,
							new Color(1, 1, 1, 0.15f),
							direction > 0 ? SpriteEffects.FlipHorizontally : 0);
					}
					spriteBatch.End();
					device.RenderState.BlendFunction = BlendFunction.Add;
				}
			}
			public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
			{
				// Draws fully spawned at the given position, then restores the real position so
				// the preview doesn't move the enemy.
				spawnframe = 20;
				spawnpercent = 1;
				var tempos = this.position;
				this.position = position;
				DrawBase(spriteBatch, texture, shottexture, null, size);
				this.position = tempos;
			}
			public override string[] GetOptionStrings()
			{
				return new[] { "Begin cloaked", "Begin active" };
			}
			/// <summary>
			/// Option 1 starts the enemy active by clearing cloaked after the base handling; option
			/// 0 leaves what the base set.
			/// </summary>
			public override void SetOptionNum(int num)
			{
				base.SetOptionNum(num);
				if (num == 1)
				{
					cloaked = false;
				}
			}
		}
	}
}
