/*
 * Draws the enemy in layers: a textured ribbon from the body to the orb, an optional second ribbon
 * for the head, target markers, a pulsing outline, the body, the head and finally the orb. Each
 * ribbon starts as eleven bead points along an eased curve. Those points become a strip of two
 * triangles per segment, drawn with effect3d. The sprites are drawn with enemyEffect inside a
 * SpriteBatch. Locals such as col2, rect, scalex and xOffset are reused by the head ribbon only
 * after the orb ribbon's vertices are built and drawn. Every Begin has a matching End, and the
 * shadow-background blend function is set back to Add after each ribbon draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Vaerzet : Enemy
		{
			/// <summary>
			/// States compared against the action field; only Dead and Flinch are tested in this
			/// method.
			/// </summary>
			enum Action
			{
				Walk, TailExtend, TailAttack, TailRetract, DashAim, Dash, Flinch, RegenOrb, Dead
			}

			/// <summary>
			/// Builds vertex arrays from the current animation fields, then issues the draws in a
			/// fixed back-to-front order.
			/// </summary>
			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{
				Vector2 deadoff = Vector2.Zero;
				Vector2 deadoffOrig = Vector2.Zero;

				// Sinks the whole enemy by up to 25 units as deadpercent goes from 0 to 1 (0.5
				// gives 12.5), plus a small circular wobble.
				if (action == Vaerzet.Action.Dead || version > 0)
				{
					deadoff = new Vector2(0, 25 * deadpercent);

					// Each sine peaks at 1 halfway through its animation, so the wobble is
					// strongest mid-death or mid-regeneration.
					float f = Math.Max((float)Math.Sin(deadpercent * (float)Math.PI), (float)Math.Sin(orbregenanimation * (float)Math.PI));
					// Once version is above 0, a living enemy always keeps a minimum wobble of
					// 0.2.
					if (version > 0 && f < 0.2f && action != Action.Dead)
						f = 0.2f;

					// The wobble is a circle of radius 2*f whose direction advances with frame.
					deadoffOrig = f * AngleToVector(frame / 3 * 2.3f) * 2f;
					deadoff += deadoffOrig;
				}

				float regenScaleOrb = orbregenanimation;

				// Adds a ±10% scale ripple. Its envelope f is capped at 1 between 1/6 and 5/6 of
				// the regeneration, so the ripple fades in and out at the ends.
				if (orbregenanimation > 0 && orbregenanimation < 1)
				{
					float f = (float)Math.Sin(orbregenanimation * (float)Math.PI) * 2;
					if (f > 1)
						f = 1;
					regenScaleOrb += (float)Math.Sin(orbregenanimation * 35) * 0.1f * regenScaleOrb * f;
				}

				// The ribbon runs from a fixed point on the body to a point 50 units behind the
				// orb. That point shrinks toward the orb with regenScaleOrb.
				Vector2 tail2pos = new Vector2(dirfloat * 30, -30);
				Vector2 tail2base = orbpos + AngleToVector(orbangle - (float)Math.PI / 2) * -50 * regenScaleOrb - deadoffOrig;
				// Both tangent vectors are as long as the straight span, so the bend scales with
				// the distance.
				float tail2len = Main.Distance(tail2pos, tail2base);
				Vector2 tail2dirright = AngleToVector(orbangle + (float)Math.PI / 2) * tail2len;
				Vector2 tail2dir = new Vector2(0, -1) * tail2len;
				// While dead, the tangents shrink with orbregenanimation and the curve
				// straightens.
				if (action == Action.Dead)
				{
					tail2dir *= orbregenanimation;
					tail2dirright *= orbregenanimation;
				}


				int tail2length = 10;

				Vector2 pixelOff2 = new Vector2(1f / tex[0].Width, 1f / tex[0].Height);


				Vector2[] tail2beads = new Vector2[tail2length + 1];

				// fx goes 0..1 and middy eases it with a cosine. At fx=0 the point is tail2pos, at
				// fx=1 it is tail2base, and at fx=0.5 it is the midpoint of the two half-advanced
				// tangent points.
				for (int i = 0; i < tail2length + 1; i++)
				{
					float fx = (float)i / tail2length;

					float middy = 1 - ((float)Math.Cos(fx * Math.PI) * 0.5f + 0.5f);

					Vector2 pt = Vector2.Lerp(tail2pos + tail2dir * fx, tail2base + tail2dirright * (1 - fx), middy);
					// Rotates by the body angle about the enemy origin, then moves into world
					// space relative to the horizontal camera and adds the death/wobble offset.
					pt = RotateVectorAroundPoint(pt, Vector2.Zero, angle) + position + new Vector2(-camera, 0) + deadoff;

					// Stored in reverse, so tail2beads[0] is the orb end and tail2beads[10] the
					// body end.
					tail2beads[tail2length - i] = pt;
				}

				// Six vertices per segment, for two triangles.
				VertexPositionColorTexture[] arr2 = new VertexPositionColorTexture[tail2length * 6];
				// The ribbon's two edges lie at these fractions of rect.Height on either side of
				// the bead line. Width is 0.6*37 = 22.2 units, or 37 units when version is above
				// 0.
				float xOffset = 0.3f;
				float yOffset = -0.3f;

				Rectangle rect = new Rectangle(1873, 172, 52, 37);
				// Horizontal texture position in texture pixels, carried from segment to segment
				// so the pattern flows along the ribbon.
				float off2x = 0;

				// Texture pixels used per world unit of segment length.
				float scalex = 0.7f;
				if (version > 0)
				{
					scalex = 1;
					xOffset = 0.5f;
					yOffset = -0.5f;
				}

				Color col2 = new Color(0.9f, 0.9f, 0.9f, 0.6f);
				if (version > 0)
				{
					col2 = Color.White;
				}
				// Brightens toward white during regeneration, then darkens toward black by
				// blackpercent.
				if (orbregenanimation > 0 && orbregenanimation < 1)
				{
					col2 = Color.Lerp(col2, Color.White, (float)Math.Sin(orbregenanimation * (float)Math.PI) * 2);
				}
				if (blackpercent > 0)
				{
					col2 = Color.Lerp(col2, Color.Black, blackpercent);
				}

				for (int i = 0; i < tail2length; i++)
				{
					// Segment length drives how far the texture coordinate advances.
					float mm = Main.Distance(tail2beads[i], tail2beads[i + 1]);

					float angle1;
					float angle2;

					// Each joint uses the average of its two adjacent segment directions.
					// WrapAngle keeps the half-difference on the short way round, so neighbouring
					// quads share an edge and the ribbon has no gaps. The first segment's start
					// and the last segment's end use their own segment's direction. i==0 reads
					// beads[2], so at least two segments are needed.
					if (i == 0)
					{
						angle1 = Main.AngleTo(tail2beads[i], tail2beads[i + 1]);
						angle2 = Main.AngleTo(tail2beads[i + 1], tail2beads[i + 2]);
						angle2 = angle1 + MathHelper.WrapAngle(angle2 - angle1) / 2;
					}
					else if (i == tail2length - 1)
					{
						angle2 = Main.AngleTo(tail2beads[i], tail2beads[i + 1]);
						angle1 = Main.AngleTo(tail2beads[i - 1], tail2beads[i]);
						angle1 += MathHelper.WrapAngle(angle2 - angle1) / 2;
					}
					else
					{
						angle1 = Main.AngleTo(tail2beads[i - 1], tail2beads[i]);
						angle1 += MathHelper.WrapAngle(Main.AngleTo(tail2beads[i], tail2beads[i + 1]) - angle1) / 2;
						angle2 = Main.AngleTo(tail2beads[i], tail2beads[i + 1]);
						angle2 += MathHelper.WrapAngle(Main.AngleTo(tail2beads[i + 1], tail2beads[i + 2]) - angle2) / 2;
					}

					// Perpendicular to the joint direction, with a length of one source-rectangle
					// height.
					Vector2 off = Main.AngleToVector(angle1 - (float)Math.PI / 2) * (float)rect.Height;
					Vector2 off3 = Main.AngleToVector(angle2 - (float)Math.PI / 2) * (float)rect.Height;


					// Tapers the orb end: segment 0 starts at width orbregenanimation, and the
					// joint it shares with segment 1 uses 0.5+0.5*orbregenanimation on both sides.
					// At 0, the tip closes to a point and the joint is half width.
					if (orbregenanimation < 1)
					{
						if (i == 0)
						{
							off *= orbregenanimation;
							off3 *= orbregenanimation * 0.5f + 0.5f;
						}
						if (i == 1)
						{
							off *= orbregenanimation * 0.5f + 0.5f;
						}

						// A width ripple along the ribbon. g uses phase i and h uses i+1, so the
						// end of one segment matches the start of the next. The ripple is weakened
						// to 1/5 while dead and to 1/2 when version is above 0.
						if (orbregenanimation > 0)
						{
							float f = (float)Math.Sin(orbregenanimation * (float)Math.PI) * 2;
							if (f > 1)
								f = 1;
							if (action == Action.Dead)
								f /= 5;
							else
								if (version > 0)
									f /= 2;

							float g = (float)Math.Sin(orbregenanimation * (float)Math.PI * 24 + i) * 0.8f + 0.2f;
							float h = (float)Math.Sin(orbregenanimation * (float)Math.PI * 24 + (i + 1)) * 0.8f + 0.2f;

							off *= 1 + f * g;
							off3 *= 1 + f * h;
						}
					}

					// The camera offset subtracted from the beads is added back here, and cameray
					// is removed before the Particle3D normalisation. xOffset gives one edge and
					// the negative yOffset the other.
					Vector3 near_left = new Vector3(Particle3D.NormalizeX(tail2beads[i].X + camera + off.X * xOffset), Particle3D.NormalizeY(tail2beads[i].Y + off.Y * xOffset - cameray), 0);
					Vector3 near_right = new Vector3(Particle3D.NormalizeX(tail2beads[i + 1].X + camera + off3.X * xOffset), Particle3D.NormalizeY(tail2beads[i + 1].Y + off3.Y * xOffset - cameray), 0);
					Vector3 far_left = new Vector3(Particle3D.NormalizeX(tail2beads[i].X + camera + off.X * yOffset), Particle3D.NormalizeY(tail2beads[i].Y + off.Y * yOffset - cameray), 0);
					Vector3 far_right = new Vector3(Particle3D.NormalizeX(tail2beads[i + 1].X + camera + off3.X * yOffset), Particle3D.NormalizeY(tail2beads[i + 1].Y + off3.Y * yOffset - cameray), 0);

					// The two triangles are (near_left, near_right, far_left) and (near_right,
					// far_left, far_right). u spans off2x to off2x+mm*scalex, and v spans the
					// rectangle's top to bottom.
					arr2[i * 6 + 0] = new VertexPositionColorTexture(near_left, col2, pixelOff2 * new Vector2(off2x + rect.Left, rect.Top));
					arr2[i * 6 + 1] = new VertexPositionColorTexture(near_right, col2, pixelOff2 * new Vector2(off2x + rect.Left + mm * scalex, rect.Top));
					arr2[i * 6 + 2] = new VertexPositionColorTexture(far_left, col2, pixelOff2 * new Vector2(off2x + rect.Left, rect.Bottom));
					arr2[i * 6 + 3] = new VertexPositionColorTexture(near_right, col2, pixelOff2 * new Vector2(off2x + rect.Left + mm * scalex, rect.Top));
					arr2[i * 6 + 4] = new VertexPositionColorTexture(far_left, col2, pixelOff2 * new Vector2(off2x + rect.Left, rect.Bottom));
					arr2[i * 6 + 5] = new VertexPositionColorTexture(far_right, col2, pixelOff2 * new Vector2(off2x + rect.Left + mm * scalex, rect.Bottom));

					// Wraps the running u so it stays inside one repeat of the source strip. Three
					// 8-unit segments at scale 0.7 give 16.8, which wraps to 3.8 for version 0.
					// For later versions the wrap is 52, the rect width.
					off2x += mm * scalex;

					if (version == 0)
						off2x %= 13;
					else
						off2x %= 52;
				}


				//Draw orb tail

				effect3d.Parameters["hixantPercent"].SetValue(hixantpercent - silhouettepercent);

				// The raw triangle draw is bracketed by a SpriteBatch begun with the camera
				// matrix.
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

				// Culling is turned off, so triangles of either winding are drawn whichever way
				// the curve bends.
				device.RenderState.CullMode = CullMode.None;

				// Shadow backgrounds subtract the ribbon instead of adding it; the function is
				// reset to Add after the draw.
				if (bg.backgroundType == BackgroundType.Shadow)
				{
					device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
				}

				effect3d.CurrentTechnique = effect3d.Techniques["TexturedNoShading"];
				effect3d.Parameters["xTexture"].SetValue(tex[0]);
				effect3d.Begin();
				foreach (EffectPass pass in effect3d.CurrentTechnique.Passes)
				{
					pass.Begin();
					// 60 vertices / 3 = 20 triangles.
					device.DrawUserPrimitives(PrimitiveType.TriangleList, arr2, 0, arr2.Length / 3);
					pass.End();
				}
				effect3d.End();

				spriteBatch.End();

				if (bg.backgroundType == BackgroundType.Shadow)
				{
					device.RenderState.BlendFunction = BlendFunction.Add;
				}
				
				//Head tail vertices

				bool headDash = version > 0 && DistanceSq(Vector2.Zero, headpos) > 4;

				// Stays null unless headDash is true; it is only drawn inside the later headDash
				// block.
				VertexPositionColorTexture[] arr = null;

				if (headDash)
				{
					// Runs from a point behind the body to that point plus headpos, so its span
					// equals the head offset. headDash guarantees that offset is more than 2
					// units.
					Vector2 tail1pos = new Vector2(-60 * dirfloat, -10);
					Vector2 tail1base = tail1pos + headpos;
					float tail1len = Main.Distance(tail1base, tail1pos);
					Vector2 tail1dir = new Vector2(-dirfloat, 0) * tail1len;
					Vector2 tail1dirright = AngleToVector(headangle - angle) * tail1len * -1;
					
					
					int tail1length = 10;

					Vector2 pixelOff = new Vector2(1f / tex[0].Width, 1f / tex[0].Height);

					Vector2[] tail1beads = new Vector2[tail1length + 1];

					for (int i = 0; i < tail1length + 1; i++)
					{
						float fx = (float)i / tail1length;
						
						float middy = 1 - ((float)Math.Cos(fx * Math.PI) * 0.5f + 0.5f);
						
						// At fx=0 the curve starts at tail1base (the head end), and reversed
						// storage puts tail1pos, the body end, at index 0. The i==0 taper
						// therefore narrows the body end of this ribbon.
						Vector2 pt = Vector2.Lerp(tail1base + tail1dirright * fx, tail1pos + tail1dir * (1 - fx), middy);
						pt = RotateVectorAroundPoint(pt, Vector2.Zero, angle) + position + new Vector2(-camera, 0) + deadoff;
						
						tail1beads[tail1length - i] = pt;
					}
					
					arr = new VertexPositionColorTexture[tail1length * 6];
					// Safe to overwrite here, because the orb ribbon's vertices are already built
					// and drawn.
					xOffset = 0.5f;
					yOffset = -0.5f;

					scalex = 1;

					rect = new Rectangle(1826, 223, 76, 31);
					
					// Starts the texture 26 pixels left of the rectangle and wraps at 76, its
					// width.
					float off1x = -26;

					col2 = Color.White;
					if (orbregenanimation > 0 && orbregenanimation < 1)
					{
						col2 = Color.Lerp(col2, Color.White, (float)Math.Sin(orbregenanimation * (float)Math.PI) * 2);
					}
					if (blackpercent > 0)
					{
						col2 = Color.Lerp(col2, Color.Black, blackpercent);
					}
					
					for (int i = 0; i < tail1length; i++)
					{
						float mm = Main.Distance(tail1beads[i], tail1beads[i + 1]);
						
						float angle1;
						float angle2;
						
						if (i == 0)
						{
							angle1 = Main.AngleTo(tail1beads[i], tail1beads[i + 1]);
							angle2 = Main.AngleTo(tail1beads[i + 1], tail1beads[i + 2]);
							angle2 = angle1 + MathHelper.WrapAngle(angle2 - angle1) / 2;
						}
						else if (i == tail1length - 1)
						{
							angle2 = Main.AngleTo(tail1beads[i], tail1beads[i + 1]);
							angle1 = Main.AngleTo(tail1beads[i - 1], tail1beads[i]);
							angle1 += MathHelper.WrapAngle(angle2 - angle1) / 2;
						}
						else
						{
							angle1 = Main.AngleTo(tail1beads[i - 1], tail1beads[i]);
							angle1 += MathHelper.WrapAngle(Main.AngleTo(tail1beads[i], tail1beads[i + 1]) - angle1) / 2;
							angle2 = Main.AngleTo(tail1beads[i], tail1beads[i + 1]);
							angle2 += MathHelper.WrapAngle(Main.AngleTo(tail1beads[i + 1], tail1beads[i + 2]) - angle2) / 2;
						}
						
						Vector2 off = Main.AngleToVector(angle1 - (float)Math.PI / 2) * (float)rect.Height;
						Vector2 off3 = Main.AngleToVector(angle2 - (float)Math.PI / 2) * (float)rect.Height;
						
						if (orbregenanimation < 1)
						{
							if (i == 0)
							{
								off *= orbregenanimation;
								off3 *= orbregenanimation * 0.5f + 0.5f;
							}
							if (i == 1)
							{
								off *= orbregenanimation * 0.5f + 0.5f;
							}
							
							if (orbregenanimation > 0)
							{
								// Same ripple as the orb ribbon, but at full strength.
								float f = (float)Math.Sin(orbregenanimation * (float)Math.PI) * 2;
								if (f > 1)
									f = 1;
								
								float g = (float)Math.Sin(orbregenanimation * (float)Math.PI * 24 + i) * 0.8f + 0.2f;
								float h = (float)Math.Sin(orbregenanimation * (float)Math.PI * 24 + (i + 1)) * 0.8f + 0.2f;
								
								
								off *= 1 + f * g;
								off3 *= 1 + f * h;
							}
						}
						
						Vector3 near_left = new Vector3(Particle3D.NormalizeX(tail1beads[i].X + camera + off.X * xOffset), Particle3D.NormalizeY(tail1beads[i].Y + off.Y * xOffset - cameray), 0);
						Vector3 near_right = new Vector3(Particle3D.NormalizeX(tail1beads[i + 1].X + camera + off3.X * xOffset), Particle3D.NormalizeY(tail1beads[i + 1].Y + off3.Y * xOffset - cameray), 0);
						Vector3 far_left = new Vector3(Particle3D.NormalizeX(tail1beads[i].X + camera + off.X * yOffset), Particle3D.NormalizeY(tail1beads[i].Y + off.Y * yOffset - cameray), 0);
						Vector3 far_right = new Vector3(Particle3D.NormalizeX(tail1beads[i + 1].X + camera + off3.X * yOffset), Particle3D.NormalizeY(tail1beads[i + 1].Y + off3.Y * yOffset - cameray), 0);
						
						arr[i * 6 + 0] = new VertexPositionColorTexture(near_left, col2, pixelOff * new Vector2(off1x + rect.Left, rect.Top));
						arr[i * 6 + 1] = new VertexPositionColorTexture(near_right, col2, pixelOff * new Vector2(off1x + rect.Left + mm * scalex, rect.Top));
						arr[i * 6 + 2] = new VertexPositionColorTexture(far_left, col2, pixelOff * new Vector2(off1x + rect.Left, rect.Bottom));
						arr[i * 6 + 3] = new VertexPositionColorTexture(near_right, col2, pixelOff * new Vector2(off1x + rect.Left + mm * scalex, rect.Top));
						arr[i * 6 + 4] = new VertexPositionColorTexture(far_left, col2, pixelOff * new Vector2(off1x + rect.Left, rect.Bottom));
						arr[i * 6 + 5] = new VertexPositionColorTexture(far_right, col2, pixelOff * new Vector2(off1x + rect.Left + mm * scalex, rect.Bottom));
						
						off1x += mm * scalex;

						off1x %= 76;
					}
				}

				// Second batch, for sprites drawn through enemyEffect's first pass.
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

				enemyEffect.Begin();
				enemyEffect.CurrentTechnique.Passes[0].Begin();

				// With the orb broken, the marker sits on the body until regeneration passes 0.8.
				// With the orb intact, it appears at the orb's world position once
				// orbnotkilledtime exceeds 2400.
				if (action != Action.Dead)
				{
					if (orbhp <= 0)
					{
						if (orbregenanimation < 0.8f)
						{
							DrawTarget(spriteBatch, this, position, false, 2, Vector2.Zero);
						}
					}
					else
					{
						if (orbnotkilledtime > 2400)
						{
							DrawTarget(spriteBatch, this, position + RotateVectorAroundPoint(orbpos, Vector2.Zero, angle), false, 2, Vector2.Zero);
						}
					}
				}

				SpriteEffects effect = SpriteEffects.None;
				if (dirfloat < 0)
					effect = SpriteEffects.FlipHorizontally;

				// Body cells sit in an 8-column grid of 256x128 cells.
				int bodyFrame = (int)bodyanimation;

				// 1.9098593 is 12/(2π), so one turn of relative head angle spans 12 frames. +6
				// makes angle zero frame 6, and +12 keeps the value non-negative down to -1.5
				// turns.
				int headFrame = (int)Math.Round((headangle - angle) * 1.9098593f + 6 + 12) % 12;
				// Mirrors the frame when facing left; angle zero gives (18-6)%12 = 0.
				if (dirfloat < 0)
				{
					headFrame = (18 - headFrame) % 12;
				}
				else
				{
					headFrame %= 12;
				}
				// Frame 12 replaces the angle frame while actiontimer is below 180.
				if (action == Action.Flinch && actiontimer < 180)
				{
					headFrame = 12;
				}

				if (action == Action.Dead)
				{
					// The bias moves from -1.3 to +1.3 as deadpercent rises. At 0, f=-1.3 gives
					// frame 14; at 1, f≈-0.99+1.3=0.31 gives frame 13. In between, the sine makes
					// the two frames flicker.
					float f = (float)Math.Sin(deadpercent * 80);
					f += (deadpercent * 2 - 1) * 1.3f;
					if (f > 0)
					{
						headFrame = 13;
					}
					else
					{
						headFrame = 14;
					}
				}


				// The head drifts back and down, by (-20*dirfloat, 40) at full death, and has the
				// wobble subtracted rather than added.
				Vector2 deadoff3 = new Vector2(dirfloat * -20, 40) * deadpercent;

				deadoff3 -= deadoffOrig;

				// A pulsing outline: four copies 3 units out on a circle that turns with frame.
				// The green or red channel stays full depending on version.
				if (orbregenanimation > 0.8f || (action == Action.Dead && !dead))
				{
					float f = (float)Math.Sin(frame / 10f);
					Color col555;
					if (version == 0)
					{
						col555 = new Color(f, 1, f, 0);
					}
					else
					{
						col555 = new Color(1, f, f, 0);
					}
					if (action == Action.Dead)
					{
						// While dead, the outline fades twice as fast as blackpercent.
						col555 = Color.Lerp(col555, Color.TransparentBlack, blackpercent * 2);
					}

					for (int i = 0; i < 4; i++)
					{
						Vector2 add = AngleToVector(i * (float)Math.PI * 2 / 4 + frame / 60f) * 3;

						if (action == Action.Dead)
							add *= 1 - deadpercent;

						// Skipped once deadpercent reaches exactly 1.
						if (deadpercent != 1)
						{
							// The spawn scale goes from (0,8) at spawnframe 0 to (1,1) at 20,
							// squashing the sprite in from a thin, tall shape. Head cells are
							// 256x170, starting 256 pixels down.
							DrawBasic(spriteBatch, tex[0], position + add + deadoff, new Rectangle(bodyFrame % 8 * 256, bodyFrame / 8 * 128, 256, 128), angle, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), col555, effect, new Vector2(128, 80));
							DrawBasic(spriteBatch, tex[0], position + Main.RotateVectorAroundPoint(headpos, Vector2.Zero, angle) + add + deadoff3, new Rectangle(headFrame % 8 * 256, headFrame / 8 * 170 + 256, 256, 170), angle, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7) * 0.9f, col555, effect, new Vector2(128 + dirfloat * 50, 120));
						}
					}
				}

				// Normal colour, or black whose alpha falls as blackpercent rises.
				Color col222 = GetDefaultColor();
				if (blackpercent > 0)
				{
					col222 = new Color(0, 0, 0, 1 - blackpercent);
				}

				DrawBasic(spriteBatch, tex[0], position + deadoff, new Rectangle(bodyFrame % 8 * 256, bodyFrame / 8 * 128, 256, 128), angle, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), col222, effect, new Vector2(128, 80));
				
				// The deferred batch is ended first so the body reaches the screen, the head
				// ribbon goes over it, and a new batch is begun so the head is drawn on top.
				if (headDash)
				{
					enemyEffect.CurrentTechnique.Passes[0].End();
					enemyEffect.End();
					spriteBatch.End();
					
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
					
					device.RenderState.CullMode = CullMode.None;
					
					if (bg.backgroundType == BackgroundType.Shadow)
					{
						device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
					}
					
					effect3d.CurrentTechnique = effect3d.Techniques["TexturedNoShading"];
					effect3d.Parameters["xTexture"].SetValue(tex[0]);
					effect3d.Begin();
					foreach (EffectPass pass in effect3d.CurrentTechnique.Passes)
					{
						pass.Begin();
						device.DrawUserPrimitives(PrimitiveType.TriangleList, arr, 0, arr.Length / 3);
						pass.End();
					}
					effect3d.End();
					
					spriteBatch.End();
					
					if (bg.backgroundType == BackgroundType.Shadow)
					{
						device.RenderState.BlendFunction = BlendFunction.Add;
					}
					
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
					
					enemyEffect.Begin();
					enemyEffect.CurrentTechnique.Passes[0].Begin();
				}

				
				DrawBasic(spriteBatch, tex[0], position + Main.RotateVectorAroundPoint(headpos, Vector2.Zero, angle) + deadoff3, new Rectangle(headFrame % 8 * 256, headFrame / 8 * 170 + 256, 256, 170), angle, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7) * 0.9f, col222, effect, new Vector2(128 + dirfloat * 50, 120));


				// Orb alpha drops by 1.2/255 per unit of orbhitflash.
				Color col3 = new Color(1, 1, 1, 1 - orbhitflash * 1.2f / 255);

				// Below half health, the orb blinks red on frames 2, 3, 6 and 7 of every 30. Alpha
				// is 0.5+0.5*f, so a quarter health gives f=0.5 and alpha 0.75. The blink is
				// suppressed during a hit flash and in clean screenshots.
				if (frame % 30 < 8 && frame % 4 >= 2 && orbhitflash == 0 && !IsCleanScreenshot())
				{
					float f = (float)orbhp / orbmaxhp * 2;
					if (f < 1)
						col3 = new Color(1, 0, 0, f * 0.5f + 0.5f);
				}
				if (blackpercent > 0)
				{
					col3 = new Color(0, 0, 0, 1 - blackpercent);
				}

				// Advances one cell every 4 frames through 12 cells, each 155 pixels wide.
				int orbFrame = (int)(frame / 4f);
				orbFrame %= 12;

				// The orb sinks with the body but takes the wobble reversed (deadoff minus twice
				// deadoffOrig). Scaling by regenScaleOrb makes it vanish when orbregenanimation is
				// 0.
				DrawBasic(spriteBatch, tex[0], position + RotateVectorAroundPoint(orbpos, Vector2.Zero, angle) + deadoff - deadoffOrig * 2, new Rectangle(orbFrame * 155, 596, 155, 150), orbangle - (float)Math.PI / 2 + angle + 2.1f, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7) * (regenScaleOrb * 1), col3, SpriteEffects.None, new Vector2(77, 83));

				// Closes the enemyEffect pass and the sprite batch, in the reverse of the order
				// they were begun.
				enemyEffect.CurrentTechnique.Passes[0].End();
				enemyEffect.End();
				spriteBatch.End();
			}
		}
	}
}
